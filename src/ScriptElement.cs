/*
 * Base type for a policy's script elements. It holds a type name, display name, optional script, a
 * script argument list and the policy Parameters, plus Impersonate and ForEachElement, which loop
 * readers set on their children. IsArgumentLinked tells whether an argument's value is a string
 * that starts with "[". resolveParameterValue fills an argument first from ScriptWriter's linked
 * parameters, then from Parameters.
 */
using System;
using System.Xml;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Management.Automation;

using log4net;

using CloudSAAS.Shared.Model;

namespace PolicyExecutor
{
    public class ScriptElement
    {
        /// <summary>
        /// Each constructor that takes scriptArgs replaces this empty list with the caller's list.
        /// Arguments then returns that same list, which is null if null was passed.
        /// </summary>
        public List<ScriptArgument> args = new List<ScriptArgument>();
        /// <summary>
        /// Only the five-argument constructor replaces this empty default.
        /// </summary>
        public List<string> m_outputElementNames = new List<string>();
        public ScriptElement(string strTypeName, string strDisplayName, List<ScriptArgument> scriptArgs)
        {
            args = scriptArgs;
            TypeName = strTypeName;
            DisplayName = strDisplayName;
        }

        public ScriptElement(string strTypeName, string strDisplayName, List<ScriptArgument> scriptArgs, Parameters parms)
        {
            args = scriptArgs;
            TypeName = strTypeName;
            Parameters = parms;
            DisplayName = strDisplayName;
        }
        public ScriptElement(string strTypeName, string strDisplayName, List<ScriptArgument> scriptArgs, Parameters parms, List<string> outputElementNames)
        {
            args = scriptArgs;
            TypeName = strTypeName;
            Parameters = parms;
            DisplayName = strDisplayName;
            m_outputElementNames = outputElementNames;
        }

        public ScriptElement(string strTypeName, string strDisplayName, string strScript, List<ScriptArgument> scriptArgs)
        {
            args = scriptArgs;
            TypeName = strTypeName;
            Script = strScript;
            DisplayName = strDisplayName;
        }

        public ScriptElement(string strTypeName, string strDisplayName, string strScript, List<ScriptArgument> scriptArgs, Parameters parms)
        {
            args = scriptArgs;
            Script = strScript;
            TypeName = strTypeName;
            Parameters = parms;
            DisplayName = strDisplayName;
        }

        public List<ScriptArgument> Arguments { get { return args; } }
        
        
        public string Script { get; set; }
        public string TypeName { get; set; }
        public string DisplayName { get; set; }
        public Parameters Parameters { get; set; }
        
        /// <summary>
        /// Overloaded Constructor. Passes Parameters to Script Element
        /// </summary>
        public ScriptElement(XmlNode xNode, Parameters parms)
        {
            // The node is not read. Only Parameters is set, and args and m_outputElementNames keep
            // their empty defaults.
            Parameters = parms; 
        }
        /// <summary>
        /// Substitutes Parameters into the arguments for unbound values (This is a virtual method and can be overriden for derived classes)
        /// </summary>
        /// 
        public virtual void SubstituteParameters()
        {
            ((ScriptObject)(Object)this).SubstituteParameters();
        }

        /// <summary>
        /// Returns true only for a value whose exact runtime type is string and that starts with
        /// "[". For example, "[Users]" gives true, while "Users", null or a boxed number gives
        /// false.
        /// </summary>
        public static bool IsArgumentLinked(ScriptArgument sa)
        {
            // 1. Are Actually identifiers in the Policy.
            if (sa.Value != null)
            {
                if (sa.Value.GetType() == typeof(string))
                {
                    if (((string)(sa.Value)).StartsWith("["))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public string UniqueString { get; set; }
        public bool Impersonate { get; set; }


        /// <summary>
        /// Looks up the Parameter Value and sets the value for this ScriptArgument
        /// returns true if paramter exists, false if not.
        /// </summary>
        /// <param name="strName"></param>
        /// <param name="sa"></param>
        /// <returns></returns>
        public bool resolveParameterValue(String strName, ScriptArgument sa)
        {
            // 1. First check to see if there are any Linked Parameters
            if (ScriptWriter.HasLinkedParameterValue(strName))
            {
                // A linked parameter wins over a policy parameter of the same name. It sets both
                // Value, from UniqueName, and type, whereas a policy parameter sets only Value.
                sa.Value = ScriptWriter.GetLinkedParameterValue(strName).UniqueName;
                sa.type = ScriptWriter.GetLinkedParameterValue(strName).type;
                return true;
            }
            // 2. See if there are Policy Parameters
            if (this.Parameters == null)
            {
                // Without Parameters, a name that isn't linked can't be resolved, and sa is left
                // unchanged.
                return false;
            }

            if (this.Parameters.ContainsParameter(strName))
            {
                sa.Value = this.Parameters.Value(strName);
                return true;
            }
            return false;
        }

        public void setImpersonate(ScriptElement obj) { 
            // This works as a one-way latch: once the flag is true, a later child without
            // impersonation can't turn it back off.
            if (!Impersonate)
            {
                Impersonate = obj.Impersonate;
            }
        }

        public string ForEachElement {get;set;}
    }
}
