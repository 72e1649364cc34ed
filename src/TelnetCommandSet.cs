/*
 * Workflow activity that sends one command-set string to ExecuteDebug and collects a TelnetOutput
 * string and an int Result. CacheMetadata validates the command set when the workflow is
 * validated, and Execute rebuilds the argument list on every run.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Activities;
using System.Activities.Expressions;
using System.Activities.Statements;
using System.ComponentModel;
using GVCommon;
using CloudSAAS.Shared.Model;

namespace PolicyExecutor
{
    #region Command Set
    public sealed class TelnetCommandSet : ScriptActivity
    {
        public InArgument<String> CommandSet { get; set; }
        public String CommandSet_DisplayArg { get; set; }
        public InArgument<Object> CommandSet_Item { get; set; }
        public String CommandSet_ItemProp { get; set; }
        public OutArgument<String> TelnetOutput { get; set; }

        public TelnetCommandSet()
        {
            DisplayName = Activity_ResourceText.TelnetCommandSet_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            #region Argument Value Cache
            // Starts empty and is replaced only when CommandSet is bound to a Literal<string>; if
            // the argument is unset or bound to a variable or other expression, the check below
            // receives string.Empty instead of its value.
            string CommandSetValue = string.Empty;
            
            if (CommandSet != null)
            {              
                if (CommandSet.Expression is Literal<string>)
                    CommandSetValue = ((Literal<string>)CommandSet.Expression).Value;      
            }
            ValidateRequiredString(metadata, Activity_ResourceText.TelnetCommandSet_IP_CommandSet_Label, CommandSetValue);
            #endregion
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> scriptParams = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            // The entry name here is "TelnetCommandSet", not the property name CommandSet, and the
            // AddLinkedOjbect call below uses the same key.
            scriptParams.Add(new ScriptArgument("TelnetCommandSet", CommandSet_ItemProp, typeof(String), CommandSet.Get(context), CommandSet.Direction.ToString(), true));
            AddLinkedOjbect("TelnetCommandSet", CommandSet_Item.Get(context));
            scriptParams.Add(new ScriptArgument("TelnetOutput", typeof(String), context, TelnetOutput));
            scriptParams.Add(new ScriptArgument("Result", typeof(int), context, this.Result));
            ExecuteDebug(scriptParams);
        }
    }
    #endregion
}
