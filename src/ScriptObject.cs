/*
 * Turns stored policy scripts into runnable PowerShell text. A ScriptObject loads a Base64-encoded
 * script by type name through ScriptReader and replaces every %id%Name%id% placeholder with a
 * variable name made unique by a fresh GUID string. It then puts assignments for input values, a
 * culture line and the logger script in front of the script. On the 64-bit path, create_64 also
 * wraps the whole script in a -Command block of a second powershell.exe process and passes linked
 * values to it through -args. Output arguments linked to policy parameters go into ScriptWriter's
 * static dictionary, and ScriptWriter also collects ScriptElements and hands them to a
 * ScriptEditor for writing. Because ScriptWriter's state is static, Initialize has to run before
 * each new build, and substitution always rewrites this.Script in place, so Script must be set
 * first.
 */
namespace PolicyExecutor
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using System.Collections;
    using System.Data;
    using System.Xml;
    using System.Runtime.InteropServices;
    using System.IO.Compression;
    using System.Globalization;
    using GVCommon;

    /// <summary>
    /// Each constructor picks how the script text is obtained and how much substitution runs: none,
    /// full substitution with logging (create), or the split input/output path that wraps the
    /// script for a separate 64-bit PowerShell process (create_64).
    /// </summary>
    public class ScriptObject : ScriptElement
    {
        /// <summary>
        /// Attributes of the XML element; only the XML constructor sets this, and Read and
        /// buildArgumentCollection need it, so they only work on objects built from XML.
        /// </summary>
        private XmlAttributeCollection m_attrs;
        /// <summary>
        /// For non-RunScript types, buildArgumentCollection replaces these lists with the
        /// repository definitions; for RunScript it uses them as they are, so InputVars and
        /// OutputVars must be set first.
        /// </summary>
        private List<ScriptArgument> m_outArgs;
        private List<ScriptArgument> m_inArgs;
        /// <summary>
        /// When true, create_64 appends the Results_x64 hashtable even when TypeName is not
        /// RunScript.
        /// </summary>
        private bool b64bitArgs = false;

        /// <summary>
        /// Prepended by create, prepare_64_script and create_64 so the generated PowerShell formats
        /// and parses numbers and dates with the invariant culture whatever the host locale is.
        /// </summary>
        private string SetInvariantCultureScript = @"
[System.Threading.Thread]::CurrentThread.CurrentCulture = [System.Globalization.CultureInfo]::InvariantCulture;
";

        /// <summary>
        /// Only hands the single argument to the base; no script is loaded, no placeholder is
        /// replaced and Impersonate is not read from the repository.
        /// </summary>
        public ScriptObject(string customViewName, string displayName, ScriptArgument dynamicResult)
            : base(customViewName, displayName, new List<ScriptArgument>() { dynamicResult })
        {
        }

        public ScriptObject(string strName, string strDisplayName, List<ScriptArgument> scriptArgs, Parameters strParms)
            : base(strName, strDisplayName, scriptArgs, strParms)
        {
            // setImpersonateValue reads TypeName, so the base constructor must already have set
            // it, and create must run after it.
            this.setImpersonateValue();
            this.create();
        }

        public ScriptObject(string strName, string strDisplayName, List<ScriptArgument> scriptArgs, Parameters prmParms, 
            Dictionary<string, object> dicRunParams, string strOutputType, bool bBuildx64Args)
            : base(strName, strDisplayName, scriptArgs, prmParms)
        {
            this.setImpersonateValue();
            // The flag is stored before create_64 because create_64 reads it to decide whether to
            // append the Results_x64 collection.
            this.b64bitArgs = bBuildx64Args;
            this.create_64(dicRunParams, strOutputType, string.Empty);
        }

        public ScriptObject(string strName, string strDisplayName, List<ScriptArgument> scriptArgs, Parameters prmParms,
            Dictionary<string, object> dicRunParams, string strOutputType)
            : base(strName, strDisplayName, scriptArgs, prmParms)
        {
            this.setImpersonateValue();
            this.create_64(dicRunParams, strOutputType, string.Empty);
        }

        public ScriptObject(string strScript, string strName, string strDisplayName, List<ScriptArgument> scriptArgs, Parameters prmParms,
    Dictionary<string, object> dicRunParams, string strOutputType)
            : base(strName, strDisplayName, scriptArgs, prmParms)
        {
            this.setImpersonateValue();
            // A non-empty strScript is used instead of the repository script; an empty one makes
            // create_64 fall back to the repository lookup by TypeName.
            this.create_64(dicRunParams, strOutputType, strScript);
        }

        public ScriptObject(string strName, string strDisplayName, List<ScriptArgument> scriptArgs, Parameters strParms, List<string> outputParmNames)
            : base(strName, strDisplayName, scriptArgs, strParms, outputParmNames)
        {
            this.setImpersonateValue();
            this.create();
        }

        public ScriptObject(string strName, string strDisplayName, List<ScriptArgument> scriptArgs, Parameters strParms, string strUserName, string strDomain, string strPwd)
            : base(strName, strDisplayName, scriptArgs, strParms)
        {
            // The credentials and EmbeddedCreds must be set before create, because
            // SubstituteParameters reads them to rename the credential placeholders and prepend
            // their assignments.
            this.UserName = strUserName;
            this.Domain = strDomain;
            this.Pwd = strPwd;
            this.EmbeddedCreds = true;
            this.setImpersonateValue();
            this.create();
        }

        public ScriptObject(string strName, string strDisplayName, string strScript, List<ScriptArgument> scriptArgs)
            : base(strName, strDisplayName, strScript, scriptArgs)
        {
            this.setImpersonateValue();
            // Substitution runs at once on the given text, but unlike create it adds no logger
            // script and no culture line.
            this.SubstituteParameters();
        }

        public ScriptObject(string strName, string strDisplayName, string strScript, List<ScriptArgument> scriptArgs, Parameters strParms)
            : base(strName, strDisplayName, strScript, scriptArgs, strParms)
        {
            // The script is kept exactly as given; no placeholder is replaced, which is what Read
            // relies on when it returns a new object.
            this.setImpersonateValue();
        }

        public ScriptObject(XmlNode objectNode, XmlAttributeCollection objAttrs, Parameters parms)
            : base(objectNode, parms)
        {
            this.m_attrs = objAttrs;
            this.PolicyParameters = parms;
            // TypeName is required: a missing attribute makes GetNamedItem return null and the
            // .Value access throws.
            this.TypeName = objAttrs.GetNamedItem("TypeName").Value;
            if (objAttrs.GetNamedItem("script") != null)
            {
                // The optional script attribute is Base64 decoded as ASCII, so any byte above 127
                // becomes '?'; the arguments are not built here but later in Read.
                byte[] a = Convert.FromBase64String(objAttrs.GetNamedItem("script").Value);
                this.Script = Encoding.ASCII.GetString(a);
            }

            this.setImpersonateValue();
        }

        /// <summary>
        /// property that contains the name of this script
        /// </summary>
        public string ScriptName { get; set; }

        public Parameters PolicyParameters { get; set; }

        /// <summary>
        /// For RunScript these lists are the argument source that buildArgumentCollection returns
        /// directly.
        /// </summary>
        public List<ScriptArgument> InputVars
        {
            get { return this.m_inArgs; }
            set { this.m_inArgs = value; }
        }

        public List<ScriptArgument> OutputVars
        {
            get { return this.m_outArgs; }
            set { this.m_outArgs = value; }
        }

        /// <summary>
        /// Only the credential constructor sets this; when false, the credential placeholders are
        /// left for the generic per-argument renaming to handle.
        /// </summary>
        private bool EmbeddedCreds { get; set; }
        private string UserName { get; set; }
        private string Pwd { get; set; }
        private string Domain { get; set; }

        public IDictionary<string, string> ServerTaskAttributes { get; set; }

        /// <summary>
        /// Initiates parameter substitution on the script base object
        /// </summary>
        public override void SubstituteParameters()
        {
            // A GUID without dashes, in upper case, gives 32 hex characters, so a placeholder such
            // as %id%Port%id% becomes _<32 hex>_Port, and scripts from several objects can share
            // one file without variable clashes.
            string strUniqueId = Guid.NewGuid().ToString().Replace("-", "").ToUpper();

            // Stores the id on the object so the generated variable names can be matched to it
            // afterwards.
            this.UniqueString = strUniqueId;
            try
            {
                if (this.EmbeddedCreds)
                {
                    this.Script = this.Script.Replace("%id%UserName%id%", "_" + strUniqueId + "_UserName");
                    this.Script = this.Script.Replace("%id%Domain%id%", "_" + strUniqueId + "_Domain");
                    this.Script = this.Script.Replace("%id%Password%id%", "_" + strUniqueId + "_Password");
                }

                // Each Insert(0, ...) lands above the previous one, so the final order at the top
                // is Password, Domain, UserName. Doubling single quotes keeps the value inside a
                // PowerShell single-quoted literal, so O'Brien is written as 'O''Brien'.
                if (!string.IsNullOrEmpty(this.UserName))
                {
                    this.Script = this.Script.Insert(0, "$_" + strUniqueId + "_UserName = '" + this.UserName.Replace("'", "''") + "'" + Environment.NewLine);
                    this.Script = this.Script.Insert(0, "$_" + strUniqueId + "_Domain = '" + (this.Domain ?? string.Empty).Replace("'", "''") + "'" + Environment.NewLine);
                    this.Script = this.Script.Insert(0, "$_" + strUniqueId + "_Password = '" + (this.Pwd ?? string.Empty).Replace("'", "''") + "'" + Environment.NewLine);
                }

                foreach (ScriptArgument a in this.args)
                {
                    // Direction is compared without regard to case, so "in" and "IN" also match.
                    if (string.Compare("In", a.Direction, true) == 0)
                    {
                        if (!string.IsNullOrEmpty(a.LinkedPropertyName) && string.IsNullOrEmpty(a.Value as string))
                        {
                            // A property link with no string value turns $%id%Server%id% into
                            // $_<id>_Server.Name when LinkedPropertyName is Name. No assignment is
                            // added, so the variable has to be set elsewhere in the script.
                            this.Script = this.Script.Replace("$%id%" + a.Name + "%id%", "$_" + strUniqueId + '_' + a.Name + '.' + a.LinkedPropertyName);
                        }
                        else if (IsArgumentLinked(a))
                        {
                            // The linked value, such as "[Machines]", has all leading and trailing
                            // brackets trimmed before it is resolved into parm. If it can't be
                            // resolved nothing is added here, though the generic renaming at the
                            // end of the loop still renames the placeholder.
                            ScriptArgument parm = new ScriptArgument();
                            if (this.resolveParameterValue(((string)a.Value).Trim(new char[] { '[', ']' }), parm))
                            {
                                if (!string.IsNullOrEmpty(a.LinkedPropertyName))
                                {
                                    // The resolved value is taken as variable text and used with
                                    // the property appended.
                                    this.Script = this.Script.Replace("$%id%" + a.Name + "%id%", (string)parm.Value + '.' + a.LinkedPropertyName);
                                }
                                else
                                {
                                    // Double quotes in the resolved value become single quotes so
                                    // the double-quoted PowerShell literal stays closed; inside
                                    // double quotes PowerShell still expands $ expressions.
                                    this.Script = this.Script.Insert(0, "$_" + strUniqueId + '_' + a.Name + " = " + '"' + parm.Value.ToString().Replace('"', '\'') + '"' + Environment.NewLine);
                                }
                            }
                        }
                        else if (a.Value == null)
                        {
                            // A null value adds no assignment; the placeholder is only renamed, so
                            // the script itself must assign the variable.
                            this.Script = this.Script.Replace("$%id%" + a.Name + "%id%", "$_" + strUniqueId + '_' + a.Name);
                        }
                        else
                        {
                            // A literal value is prepended as an assignment. Port = 80 with id ABC
                            // gives "$_ABC_Port = '80'". The placeholder itself is renamed by the
                            // generic replacement below.
                            this.Script = this.Script.Insert(0, "$_" + strUniqueId + '_' + a.Name + " = '" + a.Value.ToString().Replace("'", "''") + "'" + Environment.NewLine);
                        }
                    }

                    // A linked output is registered under its bracket-stripped name with the
                    // unique variable that will hold it. AddLinkedParameter keeps only the first
                    // registration for a name.
                    if (string.Compare("Out", a.Direction, true) == 0)
                    {
                        if (IsArgumentLinked(a))
                        {
                            String strName = ((string)a.Value).Trim(new char[] { '[', ']' });
                            ScriptWriter.AddLinkedParameter(strName, new LinkedArgument(a, "$_" + strUniqueId + '_' + a.Name));
                        }
                    }

                    // This renaming runs for every argument, whatever its direction, and only
                    // catches placeholders the In branch left behind. Result and ResultString get
                    // script scope, so $%id%Result%id% becomes $Script:_<id>_Result and is visible
                    // outside the function where it is set.
                    if (string.Compare("Result", a.Name, true)==0 || string.Compare("ResultString", a.Name, true) == 0)
                    {
                        this.Script = this.Script.Replace("%id%" + a.Name + "%id%", "Script:_" + strUniqueId + '_' + a.Name);
                    }
                    else
                    {
                        this.Script = this.Script.Replace("%id%" + a.Name + "%id%", "_" + strUniqueId + '_' + a.Name);
                    }
                }

                // The #TypeName comment goes above all the prepended assignments.
                this.Script = this.Script.Insert(0, '#' + TypeName + ' ' + Environment.NewLine);
            }
            catch (Exception e)
            {
                throw new Exception("Substitute Parameters " + e.Message);
            }
        }//substituteParameters

        public string GetSetInvariantCulture()
        {
            return SetInvariantCultureScript;
        }

        public string SubstituteInputParameters()
        {
            // Performs only the input half of SubstituteParameters: it does no output
            // registration, no generic renaming and adds no #TypeName header. It returns the id so
            // SubstituteOutParameters can finish with the same variable names.
            string strUniqueId = Guid.NewGuid().ToString().Replace("-", "").ToUpper();

            this.UniqueString = strUniqueId;
            try
            {
                if (this.EmbeddedCreds)
                {
                    this.Script = this.Script.Replace("%id%UserName%id%", "_" + strUniqueId + "_UserName");
                    this.Script = this.Script.Replace("%id%Domain%id%", "_" + strUniqueId + "_Domain");
                    this.Script = this.Script.Replace("%id%Password%id%", "_" + strUniqueId + "_Password");
                }

                if (!string.IsNullOrEmpty(this.UserName))
                {
                    this.Script = this.Script.Insert(0, "$_" + strUniqueId + "_UserName = '" + this.UserName.Replace("'", "''") + "'" + Environment.NewLine);
                    this.Script = this.Script.Insert(0, "$_" + strUniqueId + "_Domain = '" + (this.Domain ?? string.Empty).Replace("'", "''") + "'" + Environment.NewLine);
                    this.Script = this.Script.Insert(0, "$_" + strUniqueId + "_Password = '" + (this.Pwd ?? string.Empty).Replace("'", "''") + "'" + Environment.NewLine);
                }

                foreach (ScriptArgument a in this.args)
                {
                    if (string.Compare("In", a.Direction, true) == 0)
                    {
                        if (!string.IsNullOrEmpty(a.LinkedPropertyName) && string.IsNullOrEmpty(a.Value as string))
                        {
                            this.Script = this.Script.Replace("$%id%" + a.Name + "%id%", "$_" + strUniqueId + '_' + a.Name + '.' + a.LinkedPropertyName);
                            continue;
                        }
                        else if (IsArgumentLinked(a))
                        {
                            ScriptArgument parm = new ScriptArgument();
                            if (this.resolveParameterValue(((string)a.Value).Trim(new char[] { '[', ']' }), parm))
                            {
                                if (!string.IsNullOrEmpty(a.LinkedPropertyName))
                                {
                                    this.Script = this.Script.Replace("$%id%" + a.Name + "%id%", (string)parm.Value + '.' + a.LinkedPropertyName);
                                }
                                else
                                {
                                    // Here the resolved value goes into the double-quoted literal
                                    // without the quote replacement that SubstituteParameters
                                    // applies.
                                    this.Script = this.Script.Insert(0, "$_" + strUniqueId + '_' + a.Name + " = " + '"' + parm.Value + '"' + Environment.NewLine);
                                }
                            }
                        }
                        else if (a.Value == null)
                        {
                            this.Script = this.Script.Replace("$%id%" + a.Name + "%id%", "$_" + strUniqueId + '_' + a.Name);
                        }
                        else
                        {
                            this.Script = this.Script.Insert(0, "$_" + strUniqueId + '_' + a.Name + " = '" + a.Value.ToString().Replace("'", "''") + "'" + Environment.NewLine);
                        }
                    }
                }

                return strUniqueId;
            }
            catch (Exception e)
            {
                throw new Exception("Substitute Parameters " + e.Message);
            }
        }//substituteParameters

        /// <summary>
        /// Must receive the id returned by SubstituteInputParameters for the same script; any other
        /// id would leave output names that don't match the input variables already written.
        /// </summary>
        public void SubstituteOutParameters(string strId)
        {
            string strUniqueId = strId;

            this.UniqueString = strUniqueId;
            try
            {
                if (this.EmbeddedCreds)
                {
                    this.Script = this.Script.Replace("%id%UserName%id%", "_" + strUniqueId + "_UserName");
                    this.Script = this.Script.Replace("%id%Domain%id%", "_" + strUniqueId + "_Domain");
                    this.Script = this.Script.Replace("%id%Password%id%", "_" + strUniqueId + "_Password");
                }

                if (!string.IsNullOrEmpty(this.UserName))
                {
                    this.Script = this.Script.Insert(0, "$_" + strUniqueId + "_UserName = '" + this.UserName.Replace("'", "''") + "'" + Environment.NewLine);
                    this.Script = this.Script.Insert(0, "$_" + strUniqueId + "_Domain = '" + (this.Domain ?? string.Empty).Replace("'", "''") + "'" + Environment.NewLine);
                    this.Script = this.Script.Insert(0, "$_" + strUniqueId + "_Password = '" + (this.Pwd ?? string.Empty).Replace("'", "''") + "'" + Environment.NewLine);
                }

                foreach (ScriptArgument a in this.args)
                {
                    if (string.Compare("Out", a.Direction, true) == 0)
                    {
                        if (IsArgumentLinked(a))
                        {
                            String strName = ((string)a.Value).Trim(new char[] { '[', ']' });
                            ScriptWriter.AddLinkedParameter(strName, new LinkedArgument(a, "$_" + strUniqueId + '_' + a.Name));
                        }
                    }
                    
                    // Script scope for Result and ResultString, as in SubstituteParameters; every
                    // other leftover placeholder gets the plain unique name.
                    if ((0 == string.Compare("Result", a.Name, true)) || (0 == string.Compare("ResultString", a.Name, true)))
                    {
                        this.Script = this.Script.Replace("%id%" + a.Name + "%id%", "Script:_" + strUniqueId + '_' + a.Name);
                    }
                    else
                    {
                        this.Script = this.Script.Replace("%id%" + a.Name + "%id%", "_" + strUniqueId + '_' + a.Name);
                    }
                }

                // In the create_64 flow this runs after the bootstrap was inserted, so the
                // #TypeName line ends up above the powershell.exe call.
                this.Script = this.Script.Insert(0, '#' + TypeName + ' ' + Environment.NewLine);
            }
            catch (Exception ex)
            {
                throw new Exception("Substitute Out Parameters " + ex.Message);
            }
        }//substituteParameters

        /// <summary>
        /// Appends code that collects each Out argument, except OutPut_64, Result and Results_x64
        /// (compared with case), into a hashtable and writes it last, so it is the final value the
        /// child block outputs. With id ABC and an Out argument Count, the added line is
        /// $Results_x64.Add( 'Count',$_ABC_Count). Inserting at Script.Length is an append.
        /// </summary>
        private void RunScriptx64Parameters(string strId)
        {
            this.Script = this.Script.Insert(this.Script.Length, Environment.NewLine + "$Results_x64 = @{}");
            foreach (ScriptArgument a in this.args)
            {
                if (string.Compare("Out", a.Direction, true) == 0)
                {
                    if (string.Compare(a.Name, "OutPut_64") != 0 && string.Compare(a.Name, "Result") != 0 && string.Compare(a.Name, "Results_x64") != 0)
                    {
                        this.Script = this.Script.Insert(this.Script.Length, Environment.NewLine + "$Results_x64.Add( '" + a.Name + "'" + ',' + "$_" + strId + '_' + a.Name + ')');
                    }
                }
            }

            this.Script = this.Script.Insert(this.Script.Length, Environment.NewLine + "$Results_x64");
        }

        /// <summary>
        /// Needs the XML constructor. ScriptName is set before buildArgumentCollection runs because
        /// that method looks the definitions up by it. The returned object comes from the
        /// five-argument script constructor, which performs no substitution, so its placeholders
        /// are still intact. A DisplayName attribute is required.
        /// </summary>
        public ScriptElement Read()
        {
            if (this.Script != null)
            {
                if (this.m_attrs.GetNamedItem("TypeName") != null)
                {
                    this.ScriptName = this.m_attrs.GetNamedItem("TypeName").Value;
                    // The last character of the script is dropped; on an empty script Remove(-1)
                    // throws ArgumentOutOfRangeException.
                    return new ScriptObject(this.ScriptName, this.m_attrs.GetNamedItem("DisplayName").Value, this.Script.Remove(this.Script.Length - 1), this.buildArgumentCollection(this.m_attrs, true), this.PolicyParameters);
                }
                else
                {
                    return null;
                }
            }
            else if (this.m_attrs.GetNamedItem("TypeName") != null)
            {
                this.ScriptName = this.m_attrs.GetNamedItem("TypeName").Value;

                // Without a script attribute, the repository script for the type is used, again
                // with its last character removed.
                string encoded_script = ScriptReader.getScript( this.ScriptName );

                return new ScriptObject(this.ScriptName, this.m_attrs.GetNamedItem("DisplayName").Value, encoded_script.Remove(encoded_script.Length - 1), this.buildArgumentCollection(this.m_attrs, true), this.PolicyParameters);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// For RunScript this returns m_inArgs followed by m_outArgs, and AddRange throws if either
        /// is null. Otherwise an argument is added only when a matching attribute gives its value.
        /// With bValueRequired true, a missing attribute throws unless the argument already has a
        /// non-empty string value, and such an argument is then left out. With false, unmatched
        /// inputs are kept and unmatched outputs dropped. The (string) cast throws on a non-string
        /// default.
        /// </summary>
        private List<ScriptArgument> buildArgumentCollection(XmlAttributeCollection attrs, Boolean bValueRequired)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();
            if (string.Compare(TypeName, "RunScript") == 0)
            {
                arguments.AddRange(this.m_inArgs);
                arguments.AddRange(this.m_outArgs);
                return arguments;
            }

            try
            {
                this.m_inArgs = ScriptReader.getInputParameters(this.ScriptName);
                foreach (ScriptArgument scriptArgument in this.m_inArgs)
                {
                    // A placeholder only; it is replaced when a matching attribute is found, and
                    // for {x:Null} without an _Item companion it stays as the value.
                    object oValue = new object();
                    string strPropItem = string.Empty;
                    string strItem = string.Empty;
                    if (this.getParameterValue(attrs, scriptArgument.Name, ref oValue, ref strPropItem, ref strItem))
                    {
                        // Only inputs get the item and property link; outputs take the value
                        // alone.
                        scriptArgument.ForEachLinkedObject = strItem;
                        scriptArgument.LinkedPropertyName = strPropItem;
                        scriptArgument.Value = oValue;
                        arguments.Add(scriptArgument);
                    }
                    else
                    {
                        if (bValueRequired && string.IsNullOrEmpty((string)scriptArgument.Value))
                        {
                            throw new Exception("FAILED_TO_RETRIEVE_ARGUMENTVALUE " + scriptArgument.Name);
                        }
                        else if (!bValueRequired)
                        {
                            arguments.Add(scriptArgument);
                        }
                    }
                }

                this.m_outArgs = ScriptReader.getOutputParameters(this.ScriptName);
                foreach (ScriptArgument scriptArgument in this.m_outArgs)
                {
                    object oValue = new object();
                    string strPropItem = string.Empty;
                    string strItem = string.Empty;
                    if (this.getParameterValue(attrs, scriptArgument.Name, ref oValue, ref strPropItem, ref strItem))
                    {
                        scriptArgument.Value = oValue;
                        arguments.Add(scriptArgument);
                    }
                    else if (bValueRequired && string.IsNullOrEmpty((string)scriptArgument.Value))
                    {
                        throw new Exception("FAILED_TO_RETRIEVE_ARGUMENTVALUE " + scriptArgument.Name);
                    }
                }
                return arguments;
            }
            catch(Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Attribute names must match exactly, with case. The value {x:Null} means the real value
        /// is in companion attributes: Server="{x:Null}", Server_Item="Machines" and
        /// Server_ItemProp="Name" give oValue and strItem "Machines" and strItemProp "Name". It
        /// returns true even when neither companion exists, leaving oValue unchanged.
        /// </summary>
        private bool getParameterValue(XmlAttributeCollection parms, string strParmName, ref object oValue, ref string strItemProp, ref string strItem)
        {
            bool bRetVal = false;
            foreach (XmlAttribute attr in parms)
            {
                if (string.Compare(attr.Name, strParmName) == 0)
                {
                    if (string.Compare("{x:Null}", attr.Value) == 0)
                    {
                        if (parms.GetNamedItem(strParmName + "_ItemProp") != null)
                        {
                            strItemProp = parms.GetNamedItem(strParmName + "_ItemProp").Value;
                        }
                        if (parms.GetNamedItem(strParmName + "_Item") != null)
                        {
                            strItem = parms.GetNamedItem(strParmName + "_Item").Value;
                            oValue = parms.GetNamedItem(strParmName + "_Item").Value;
                        }
                        bRetVal = true;
                        break;
                    }
   
                    oValue = attr.Value;
                    bRetVal = true;
                    break;
                }
            }
            return bRetVal;
        }

        /// <summary>
        /// Only the exact lowercase text "true" sets Impersonate to true, so "True" gives false.
        /// Without an Impersonate attribute the property keeps whatever value it had.
        /// </summary>
        private void setImpersonateValue()
        {
            List<System.Xml.Linq.XAttribute> attributes = null;

            //returns a list of attributes attached to the Script element in its XML. 
            attributes = ScriptReader.getScriptAttributes(this.TypeName);

            foreach (System.Xml.Linq.XAttribute attribute in attributes)
            {
                if(string.Compare( "Impersonate", attribute.Name.ToString())==0)
                {
                    this.Impersonate = ((attribute.Value.ToString()=="true")?true:false);
                    break;
                }
            }  
        }

        private void create()
        {
	        // Set Culture to en-US for current Thread
	        CultureHelper ch = new CultureHelper();
	        ch.SetCultureToEnUsForCurrentThread();

	        // Script must be loaded before SubstituteParameters, which rewrites it in place.
	        this.Script = ScriptReader.getScript(this.TypeName);
	        this.SubstituteParameters();

            // All four arguments must be present: List.Find returns null for a missing one and
            // .Value then throws.
            string policyName = this.Arguments.Find(arg => arg.Name == "PolicyName").Value.ToString();
            string policyId = this.Arguments.Find(arg => arg.Name == "PolicyId").Value.ToString();
            string activityType = this.Arguments.Find(arg => arg.Name == "ScriptActivityType").Value.ToString();
            string scheduleId = this.Arguments.Find(arg => arg.Name == "ScheduleId").Value.ToString();

            // The logger script is substituted with the policy identifiers. The logger's Script is
            // then swapped for this substituted script so SubstituteLogStatements works on it.
            LogObject xLogObject = new LogObject(ScriptReader.getScript("Logger"), scheduleId, policyId, policyName, activityType);
            xLogObject.SubstituteParameters();
            xLogObject.Script = this.Script;
            xLogObject.SubstituteLogStatements();

            // Any NUL characters left in the logged script are turned into spaces.
            this.Script = xLogObject.Script.Replace('\0', ' ');

 	        // Add code to the beginning of this script object that sets the InvariantCulture
 	        String strSetInvariantCulture = GetSetInvariantCulture();
 	        // The two inserts leave the logger script first, then the culture line, then the
 	        // script starting with its #TypeName header.
 	        this.Script = this.Script.Insert(0, strSetInvariantCulture);
            this.Script = this.Script.Insert(0, xLogObject.LogScript);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="strTypeName"></param>
        private string prepare_64_script(string strTypeName)
        {
            // Substitutes inputs only and does not rewrite log statements. It returns the text
            // with the logger script in front, while this.Script keeps only the culture line and
            // the body.
            this.Script = ScriptReader.getScript(this.TypeName);
            this.SubstituteInputParameters();

            string policyName = this.Arguments.Find(arg => arg.Name == "PolicyName").Value.ToString();
            string policyId = this.Arguments.Find(arg => arg.Name == "PolicyId").Value.ToString();
            string activityType = this.Arguments.Find(arg => arg.Name == "ScriptActivityType").Value.ToString();
            string scheduleId = this.Arguments.Find(arg => arg.Name == "ScheduleId").Value.ToString();

            LogObject xLogObject = new LogObject(ScriptReader.getScript("Logger"), scheduleId, policyId, policyName, activityType);
            xLogObject.SubstituteParameters();

            // Add code to the beginning of this script object that sets the InvariantCulture
            String strSetInvariantCulture = GetSetInvariantCulture();
            this.Script = this.Script.Insert(0, strSetInvariantCulture);

            return this.Script.Insert(0, xLogObject.LogScript);
        }

        private void create_64(Dictionary<string, Object> dicRunParams, string strOutputType, string strScript)
        {
            if (string.IsNullOrEmpty(strScript))
            {
                this.Script = ScriptReader.getScript(this.TypeName);
            }
            else
            {
                this.Script = strScript;
            }
            // The id is kept so the param list, the -args list and SubstituteOutParameters all use
            // the same variable names.
            string strUniqueId = this.SubstituteInputParameters();

            string policyName = this.Arguments.Find(arg => arg.Name == "PolicyName").Value.ToString();
            string policyId = this.Arguments.Find(arg => arg.Name == "PolicyId").Value.ToString();
            string activityType = this.Arguments.Find(arg => arg.Name == "ScriptActivityType").Value.ToString();
            string scheduleId = this.Arguments.Find(arg => arg.Name == "ScheduleId").Value.ToString();

            LogObject xLogObject = new LogObject(ScriptReader.getScript("Logger"), scheduleId, policyId, policyName, activityType);
            xLogObject.SubstituteParameters();

            // Add code to the beginning of this script object that sets the InvariantCulture
            String strSetInvariantCulture = GetSetInvariantCulture();
            this.Script = this.Script.Insert(0, strSetInvariantCulture);
            this.Script = this.Script.Insert(0, xLogObject.LogScript);

            // The bootstrap loads this assembly into the outer session and calls
            // Redirection.DisableRedirection. It then assigns the output of a child
            // powershell.exe, from the PowerShell64Path setting or the fixed fallback path, to the
            // OutPut_64 placeholder, and opens the -Command block that will hold everything built
            // so far.
            string bootstrap = @"$ErrorActionPreference = ""Continue"" " + Environment.NewLine +
                               @" $assem = '" + System.Reflection.Assembly.GetExecutingAssembly().FullName + "'" + Environment.NewLine +
                               @" [System.Reflection.Assembly]::Load($assem) | out-null " + Environment.NewLine + Environment.NewLine +
                               @" $redir = [PolicyExecutor.Redirection]::DisableRedirection() " + Environment.NewLine + Environment.NewLine +
                             @"$%id%OutPut_64%id% = " + (System.Configuration.ConfigurationManager.AppSettings["PowerShell64Path"] ?? @"C:\Windows\system32\windowspowershell\v1.0\powershell.exe") + @" -executionPolicy ByPass -NonInteractive -OutputFormat "
                                + strOutputType + @" -Command { " + Environment.NewLine;
            // The child's block binds the linked values in the order -args passes them below.
            if (0 < dicRunParams.Count)
            {
                // Keys Server and Port with id ABC give "param($_ABC_Server, $_ABC_Port)".
                bootstrap += "param($_" + strUniqueId + "_" + string.Join(", $_" + strUniqueId + "_", dicRunParams.Keys) + ")" + Environment.NewLine;
            }
            // Inserted at the top, so the logger script and culture line end up inside the child's
            // block.
            this.Script = this.Script.Insert(0, bootstrap);

            if (this.TypeName.Equals("RunScript") || b64bitArgs)
            {
                this.RunScriptx64Parameters(strUniqueId);
            }

            // Only the dictionary keys are read. Both loops walk the same unchanged dictionary, so
            // -args lists the outer variables in param order, such as " } -args $_ABC_Server,
            // $_ABC_Port", with the trailing comma removed.
            if (0 < dicRunParams.Count)
            {
                string strArgs = " } -args";
                foreach (string strParamName in dicRunParams.Keys)
                {
                    strArgs += " $_" + strUniqueId + "_" + strParamName + ",";
                }
                this.Script = this.Script.Insert(this.Script.Length, strArgs.Remove(strArgs.Length - 1));
            }
            else
            {
                // With no run parameters the block is simply closed.
                this.Script = this.Script.Insert(this.Script.Length, "  }");
            }

            // Runs last so output placeholders anywhere in the wrapped text are renamed. The
            // OutPut_64 placeholder in the bootstrap is replaced only when an argument of that
            // name exists.
            this.SubstituteOutParameters(strUniqueId);
        }
    }

    /// <summary>
    /// Static pass-throughs to XmlScriptRepository lookups by resource name; every exception is
    /// rethrown to the caller.
    /// </summary>
    public static class ScriptReader
    {
        static ScriptReader()
        {
        }

        /// <summary>
        /// gets the script stored in the Script xml
        /// </summary>
        /// <param name="strResourceId"></param>
        /// <returns></returns>
        public static string getScript(String strResourceId)
        {
            try
            {
                //returns the Base64 decoded script based on the strResourceId passed to it. 
                byte[] cbpScript = Convert.FromBase64String(XmlScriptRepository.Script(strResourceId));
                // Encoding.ASCII turns every byte above 127 into '?', so stored scripts must be
                // plain ASCII.
                return Encoding.ASCII.GetString(cbpScript);
            }
            catch (Exception e)
            {
                string str = e.Message;
                throw e;
            }
        }

        public static List<ScriptArgument> getInputParameters(String strResourceId)
        {
            try
            {
                //returns a list of ScriptArgument objects based on the strResourceId passed to it
                return XmlScriptRepository.InputParameters(strResourceId);
            }
            catch (Exception e)
            {
                string str = e.Message;
                throw e;
            }
        }

        public static List<ScriptArgument> getOutputParameters(String strResourceId)
        {
            try
            {
                //returns a list of ScriptArgument objects based on the strResourceId passed to it
                return XmlScriptRepository.OutputParameters(strResourceId);
            }
            catch (Exception e)
            {
                string str = e.Message;
                throw e;
            }
        }

        public static string getDescription(String strResourceId)
        {
            try
            {
                return XmlScriptRepository.Description(strResourceId);
            }
            catch (Exception e)
            {
                string str = e.Message;
                throw e;
            }
        }

        public static string getID(String strResourceId)
        {
            try
            {
                return XmlScriptRepository.ID(strResourceId);
            }
            catch (Exception e)
            {
                string str = e.Message;
                throw e;
            }
        }

        /// <summary>
        /// Used by setImpersonateValue to read the Impersonate flag for a script type.
        /// </summary>
        public static List<System.Xml.Linq.XAttribute> getScriptAttributes(string strScriptName)
        {
            //returns a list of attributes attached to the Script element in its XML
            try
            {
                return XmlScriptRepository.ScriptAttributes(strScriptName);
            }
            catch (Exception e)
            {
                string str = e.Message;
                throw e;
            }
        }
    }

    /// <summary>
    /// Process-wide static collections shared by every build; Initialize empties both, so scripts
    /// and links from an earlier build carry over until it is called.
    /// </summary>
    public class ScriptWriter
    {
        static List<ScriptElement> lScripts = new List<ScriptElement>();
        /// <summary>
        /// Maps a bracket-stripped policy parameter name to the output variable that produces it,
        /// as registered during output substitution.
        /// </summary>
        static Dictionary<string, LinkedArgument> dicLinkedParameters = new Dictionary<string, LinkedArgument>();

        public static void Initialize()
        {
            ScriptWriter.Clear();
            ScriptWriter.ClearLinkedParms();
        }

        /// <summary>
        /// Only the element is stored, in the order of the calls; strName is not kept.
        /// </summary>
        public static void addScript(string strName, ScriptElement objScript)
        {
            try
            {
                lScripts.Add(objScript);
            }
            catch (Exception e)
            {
                string str = e.Message;
            }
        }

        /// <summary>
        /// Passes the collected scripts in the order they were added to a ScriptEditor, writes
        /// them, and returns the editor's resulting script text.
        /// </summary>
        public static string Write(string strScriptDir, string strFilename, string strLogDir, string strLogLevel, string strPolicyName)
        {
            ScriptEditor objScriptEditor = new ScriptEditor(lScripts);
            objScriptEditor.ScriptDir = strScriptDir;
            objScriptEditor.FileName = strPolicyName;
            objScriptEditor.LogDirectory = strLogDir;
            objScriptEditor.LogLevel = strLogLevel;
            objScriptEditor.PolicyName = strPolicyName;
            objScriptEditor.Write();
            return objScriptEditor.Script;
        }

        public static void Clear()
        {
            lScripts.Clear();
        }

        /// <summary>
        /// The first registration for a name wins; later ones are ignored without an error.
        /// </summary>
        public static void AddLinkedParameter(string strName, LinkedArgument la)
        {
            if (!dicLinkedParameters.ContainsKey(strName))
            {
                dicLinkedParameters.Add(strName, la);
            }
        }

        /// <summary>
        /// Returns null when the name has no registered output.
        /// </summary>
        public static LinkedArgument GetLinkedParameterValue(string strName)
        {
            if (dicLinkedParameters.ContainsKey(strName))
            {
                return dicLinkedParameters[strName];
            }
            else
            {
                return null;
            }
        }

        public static bool HasLinkedParameterValue(string strName)
        {
            return dicLinkedParameters.ContainsKey(strName);
        }

        public static void ClearLinkedParms()
        {
            dicLinkedParameters.Clear();
        }
    }
}
