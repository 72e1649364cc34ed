/*
 * Runs another stored policy as a nested workflow. During validation, CacheMetadata loads the
 * policy XAML from an .amp cache file under FileUtils.LogPath or, when that is missing or empty,
 * from the data provider, then checks version and validation errors and binds the dynamic
 * arguments from InArgs, GlobalVars and OutArgs. At run time Execute deletes the cache file and
 * writes the current parameter values into the document. It then loads and invokes the nested
 * workflow synchronously with this activity's host objects and finally releases them. PolicyXaml
 * carries the text from CacheMetadata to Execute, so Execute relies on metadata having been cached
 * first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Activities;
using System.Xml.Linq;
using System.Activities.XamlIntegration;
using System.Activities.Validation;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using GVCommon;
using PolicyExecutor;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.IO;
using System.Reflection;

namespace PolicyExecutor
{
    /// <summary>
    /// An activity to run policy
    /// </summary>
    public sealed class RunPolicy : ScriptActivity
    {
        /// <summary>
        /// A state that is passed as an argument into the InvokeAsync method.
        /// </summary>
        private string m_userState = Guid.Empty.ToString();

        /// <summary>
        /// Namespace of the standard workflow XAML elements, used to find the Activity element,
        /// Variable elements and their default values.
        /// </summary>
        private static XNamespace ns = "http://schemas.microsoft.com/netfx/2009/xaml/activities";
        /// <summary>
        /// Namespace of this engine's own XAML elements, such as PolicySequence, its Variables list
        /// and Password.
        /// </summary>
        private static XNamespace p = "clr-namespace:PolicyExecutor;assembly=PolicyExecutionEngine";
        /// <summary>
        /// Disposed and set to null by Close.
        /// </summary>
        private Runspace m_RSpace;
        /// <summary>
        /// Policy text filled in CacheMetadata and parsed again in Execute; stays null or empty
        /// when neither the cache file nor the provider supplied it.
        /// </summary>
        private string PolicyXaml { get; set; }
        /// <summary>
        /// Also names the cache file "&lt;id&gt;.amp"; when null, CacheMetadata skips loading,
        /// validation and argument binding.
        /// </summary>
        public string RunPolicyId { get; set; }
        public string RunPolicyName { get; set; }
        /// <summary>
        /// Keyed by parameter name; SetParameters matches these keys against ParameterName
        /// attributes in the Parameters section.
        /// </summary>
        public Dictionary<string, InArg> InArgs { get; set; }
        public Dictionary<string, OutArg> OutArgs { get; set; }
        /// <summary>
        /// Same shape as InArgs, but matched against the GlobalVariables section.
        /// </summary>
        public Dictionary<string, InArg> GlobalVars { get; set; }
        public bool IsUpdated { get; set; }

        public string genArgEvent { get; set; }

        public RunPolicy()
        {
            m_userState = new Guid().ToString();
            DisplayName = Activity_ResourceText.RunPolicy_DisplayName;
            InArgs = new Dictionary<string, InArg>();
            GlobalVars = new Dictionary<string, InArg>();

        }

        /// <summary>
        /// Loads and checks the linked policy and builds the runtime argument set. Each failed
        /// check adds one validation error and returns, so later checks and the binding are
        /// skipped.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // The policy name is checked even when no Id is set.
            ValidateRequiredString(metadata, ResourceText.Activities_RunPolicy_PolicyName, RunPolicyName);
            // Without an Id there is nothing to load, and the default arguments from the base call
            // are left as they are.
            if (RunPolicyId == null)
                return;
            //Retrieve policy xaml
            try
            {
                try
                {
                    // A missing cache file or folder is expected; other read failures fall to the outer
                    // catch and become a validation error.
                    PolicyXaml = FileUtils.ReadFile(System.IO.Path.Combine(FileUtils.LogPath, this.RunPolicyId + ".amp"));
                }
                catch (Exception e) when (e is FileNotFoundException || e is DirectoryNotFoundException)
                {
                    //do nothing, PolicyXaml will be null after exception.  We will download from DB.
                }
                // An empty cache file counts as missing, so it also triggers a download.
                if (string.IsNullOrEmpty(PolicyXaml))
                {
                    var _provider = PolicyExecutionEngine.DataProvider.DataProviderFactory.GetDataProvider();
                    var _retValue = string.Empty;

                    // A return code of 0 means _retValue holds the policy. Any other code leaves
                    // PolicyXaml empty, which the check below reports.
                    int rc = _provider.GetPolicy(RunPolicyId, ref _retValue);

                    if (rc == 0)
                    {
                        // Cached under LogPath so later validations read the file instead of the
                        // provider.
                        FileUtils.WriteFile(FileUtils.LogPath, RunPolicyId + ".amp", _retValue);
                        PolicyXaml = _retValue;
                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure while reading, downloading or writing the cache becomes one
                // validation error with the exception message appended.
                ValidationError error = new ValidationError(ResourceText.Activities_RunPolicy_ClickDownloadToUpdateLinkedPolicy + ex.Message);
                metadata.AddValidationError(error);
                return;
            }

            // Reached with nothing usable from either source: null, empty or only whitespace.
            if (String.IsNullOrEmpty(PolicyXaml) || String.IsNullOrWhiteSpace(PolicyXaml))
            {
                ValidationError error = new ValidationError(ResourceText.Activities_RunPolicy_ClickDownloadToUpdateLinkedPolicy);
                metadata.AddValidationError(error);
                return;
            }
            // The format check runs before any parsing, so an unsupported file never reaches
            // XDocument.Parse.
            if (!AmpVersion.Supported(PolicyXaml))
            {
                ValidationError error = new ValidationError(ResourceText.Activities_RunPolicy_PolicyVersionNotSupported);
                metadata.AddValidationError(error);
                return;
            }
            if ((new Version("1.6.0.0") > AmpVersion.GetAmpFileVersion(this.PolicyXaml)) &&
                 BackwardCompatibility.PolicyConverter.ContainsVersion16UpgradeObjects(this.PolicyXaml))
            {
                ValidationError error = new ValidationError(ResourceText.Activities_RunPolicy_PolicyNotCompatible);
                metadata.AddValidationError(error);
                return;
            }
            // Parses the policy and validates its embedded workflow, so errors inside the linked
            // policy show up on this activity.
            if (PolicyXaml != null)
            {
                XDocument doc = XDocument.Parse(PolicyXaml);

                // The workflow sits in the Activity child of the document root and is loaded and
                // validated on its own.
                ValidationResults results = ActivityValidationServices.Validate(ActivityXamlServices.Load(doc.Root.Element(ns + "Activity").CreateReader()));
                String statement = "Run Policy: " + RunPolicyName;
                foreach (ValidationError err in results.Errors)
                {
                    // Each nested error gets the prefix "Run Policy: <name>" followed by what
                    // SubstringAfter returns for "error:", so the user can tell which linked
                    // policy failed.
                    ValidationError error = new ValidationError(statement + " " + StringUtils.SubstringAfter(err.Message, "error:"));
                    metadata.AddValidationError(error);
                }
                // Collected here and installed by SetArgumentsCollection below, which replaces the
                // argument set of the base call with these dynamic arguments.
                Collection<RuntimeArgument> args = new Collection<RuntimeArgument>();

                foreach (InArg arg in InArgs.Values)
                {
                    if (arg.Arg != null)
                    {
                        // A password parameter with a value argument but no linked display text is
                        // flagged by name; its argument is still bound.
                        if (arg.ArgType.Equals("password") && string.IsNullOrEmpty(arg.DisplayArg))
                        {
                            ValidationError error = new ValidationError(string.Format(ResourceText.Activities_RunPolicy_PleaseLinkPasswordParameter, arg.Name));
                            metadata.AddValidationError(error);
                        }

                        // Binds the entry's own argument object, so Execute can read its value
                        // from the context.
                        RuntimeArgument argument = new RuntimeArgument(arg.Name, arg.Arg.ArgumentType, arg.Arg.Direction, arg.isRequired);
                        metadata.Bind(arg.Arg, argument);
                        args.Add(argument);
                    }

                    // Bound for every entry under "<name>_Item", even when Arg is null, so Item is
                    // dereferenced unconditionally.
                    RuntimeArgument itemArgument = (RuntimeArgument)new RuntimeArgument(arg.Name + "_Item", arg.Item.ArgumentType, arg.Item.Direction);
                    metadata.Bind(arg.Item, itemArgument);
                    args.Add(itemArgument);
                }
                // Global variables are bound the same way as inputs, but without the password
                // check.
                foreach (InArg arg in GlobalVars.Values)
                {
                    if (arg.Arg != null)
                    {
                        RuntimeArgument argument = new RuntimeArgument(arg.Name, arg.Arg.ArgumentType, arg.Arg.Direction, arg.isRequired);
                        metadata.Bind(arg.Arg, argument);
                        args.Add(argument);
                    }

                    RuntimeArgument itemArgument = (RuntimeArgument)new RuntimeArgument(arg.Name + "_Item", arg.Item.ArgumentType, arg.Item.Direction);
                    metadata.Bind(arg.Item, itemArgument);
                    args.Add(itemArgument);
                }

                // Outputs bind only their Arg, without a required flag or an item argument.
                foreach (OutArg outArg in OutArgs.Values)
                {
                    RuntimeArgument argument = new RuntimeArgument(outArg.Name, outArg.Arg.ArgumentType, outArg.Arg.Direction);
                    metadata.Bind(outArg.Arg, argument);
                    args.Add(argument);
                }

                // Reached only when every earlier check passed. Errors from the nested validation
                // do not stop the binding.
                metadata.SetArgumentsCollection(args);
            }
        }

        /// <summary>
        /// Parses XML whose root holds Parameter elements and adds one required InArg for each
        /// element that has a ParameterName. A missing Label or ParameterType, malformed XML or a
        /// duplicate name throws inside the try, and the exception is swallowed. Entries added
        /// before the failure remain.
        /// </summary>
        private void buildInArguments(string strXmlParameters)
        {
            if (String.IsNullOrEmpty(strXmlParameters))
                return;
            try
            {
                XDocument xdocin = XDocument.Parse(strXmlParameters);

                foreach (XElement xinput in xdocin.Root.Elements("Parameter"))
                {
                    if (xinput.Attribute("ParameterName") != null)
                    {
                        string argName = xinput.Attribute("ParameterName").Value.ToString();
                        string label = xinput.Attribute("Label").Value.ToString();
                        string argType = xinput.Attribute("ParameterType").Value.ToString();
                        // Value is optional; without it the InArg is created with a null value.
                        string argValue = null;
                        if (xinput.Attribute("Value") != null)
                        {
                            argValue = xinput.Attribute("Value").Value.ToString();
                        }

                        InArgs.Add(argName, new InArg(argName, label, argValue, true, argType));

                    }
                }

            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reads the linked item from the context and returns what ReflectionUtil.GetPropertyValue
        /// yields for it with the entry's ItemProp.
        /// </summary>
        private object getIterationValue(InArg arg, NativeActivityContext context)
        {
            object myObj = arg.Item.Get(context);
            return ReflectionUtil.GetPropertyValue(myObj, arg.ItemProp);
        }

        /// <summary>
        /// Writes current values into two places. The first is the Parameter elements under
        /// strElementName in the XML held by the root Object element's Data attribute. The second
        /// is the matching Variable default inside the PolicySequence of the XAML. A linked item
        /// takes precedence over a direct argument, and keys with neither keep their saved values.
        /// The edited Data XML is written back once at the end.
        /// </summary>
        private void SetParameters(NativeActivityContext context, XDocument doc, Dictionary<string, InArg> Args, string strElementName)
        {
            // With no entries, Data is left untouched and not re-serialized.
            if (Args.Count == 0)
                return;

            XDocument xdoc = null;

            // An existing attribute's Value is never null, so this test passes whenever Data
            // exists. A missing Object element or Data attribute throws instead, and Execute's
            // catch passes that to OnException.
            if (doc.Root.Element("Object").Attribute("Data").Value != null)
            {
                xdoc = XDocument.Parse(doc.Root.Element("Object").Attribute("Data").Value.ToString());
            }

            string val = null;
            foreach (string key in Args.Keys)
            {
                InArg inArg = Args[key];

                // When a linked item is set, its property value is used and the continue below
                // skips the direct-argument branch for this key.
                if (inArg.Item.Get(context) != null)
                {

                    foreach (XElement xinput in xdoc.Root.Element(strElementName).Elements("Parameter"))
                    {
                        if (xinput.Attribute("ParameterName").Value.ToString().Equals(key))
                        {
                            // The property value is cast to string, so a non-string value throws
                            // InvalidCastException.
                            xinput.Attribute("Value").Value = (string)getIterationValue(inArg, context);

                            // Perist to xaml
                            XElement actElement = doc.Root.Element(ns + "Activity").Element(p + "PolicySequence");
                            // Breaking here still keeps the Data update made above; only the XAML
                            // variable default is left unchanged.
                            if (actElement == null)
                                break;
                            XElement varListElement = actElement.Element(p + "PolicySequence.Variables");
                            if (varListElement == null)
                                break;
                            foreach (XElement varElement in varListElement.Elements(ns + "Variable"))
                            {
                                if (varElement.Attribute("Name").Value.ToString().Equals(key))
                                {
                                    // A variable default is stored either as a Default attribute
                                    // or as Variable.Default/Literal/Password with a PasswordValue
                                    // attribute. The attribute form is checked first, and the
                                    // first form found is updated.
                                    if (varElement.Attribute("Default") != null)
                                    {
                                        varElement.Attribute("Default").Value = (string)getIterationValue(inArg, context);
                                        break;
                                    }

                                    XElement defElement = varElement.Element(ns + "Variable.Default");
                                    if (defElement != null)
                                    {
                                        XElement litElement = defElement.Element(ns + "Literal");
                                        if (litElement != null)
                                        {
                                            XElement passwordElement = litElement.Element(p + "Password");
                                            if (passwordElement != null && passwordElement.Attribute("PasswordValue") != null)
                                            {
                                                passwordElement.Attribute("PasswordValue").Value = (string)getIterationValue(inArg, context);
                                                break;
                                            }
                                        }
                                    }

                                }
                            }


                            // Only the first Parameter element whose name matches the key is
                            // updated.
                            break;
                        }
                    }

                    continue; // continue with next key
                }
                // Reached only when no linked item is set; a null direct value leaves this key
                // unchanged.
                if (inArg.Arg.Get(context) != null)
                {
                    foreach (XElement xinput in xdoc.Root.Element(strElementName).Elements("Parameter"))
                    {
                        if (xinput.Attribute("ParameterName").Value.ToString().Equals(key))
                        {
                            // For a parameter type other than the four handled below, the stored
                            // value is overwritten with this empty string.
                            val = "";
                            if ("string".Equals(xinput.Attribute("ParameterType").Value.ToString()))
                            {
                                val = (string)inArg.Arg.Get(context);
                            }
                            else if ("number".Equals(xinput.Attribute("ParameterType").Value.ToString()))
                            {
                                // The value must be a boxed double and is formatted with the
                                // current culture, so 2.5 becomes "2.5" or "2,5" depending on the
                                // culture.
                                val = Convert.ToString((double)inArg.Arg.Get(context));
                            }
                            else if ("date".Equals(xinput.Attribute("ParameterType").Value.ToString()))
                            {
                                // Dates are also formatted with the current culture's default
                                // pattern.
                                val = Convert.ToString((DateTime)inArg.Arg.Get(context));
                            }
                            else if("password".Equals(xinput.Attribute("ParameterType").Value.ToString()))
                            {
                                // Stores whatever the Password object's ToString returns.
                                val = ((Password)inArg.Arg.Get(context)).ToString();
                            }
                            xinput.Attribute("Value").Value = val;

                            // Perist to xaml
                            XElement actElement = doc.Root.Element(ns + "Activity").Element(p + "PolicySequence");
                            if (actElement == null)
                                break;
                            XElement varListElement = actElement.Element(p + "PolicySequence.Variables");
                            if (varListElement == null)
                                break;
                            foreach (XElement varElement in varListElement.Elements(ns + "Variable"))
                            {
                                if (varElement.Attribute("Name").Value.ToString().Equals(key))
                                {
                                    if (varElement.Attribute("Default") != null)
                                    {
                                        varElement.Attribute("Default").Value = val;
                                        break;
                                    }

                                    XElement defElement = varElement.Element(ns + "Variable.Default");
                                    if (defElement != null)
                                    {
                                        XElement litElement = defElement.Element(ns + "Literal");
                                        if (litElement != null)
                                        {
                                            XElement passwordElement = litElement.Element(p + "Password");
                                            if (passwordElement != null && passwordElement.Attribute("PasswordValue") != null)
                                            {
                                                passwordElement.Attribute("PasswordValue").Value = val;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            break;
                        }
                    }
                }
            }

            // Serialized without formatting and written back after all keys have been processed.
            doc.Root.Element("Object").Attribute("Data").Value = xdoc.ToString(SaveOptions.DisableFormatting);
        }
        /// <summary>
        /// Fills the Parameters section, then passes the full document text to InteractiveProxy.
        /// Global variables are written afterwards in Execute, so that text still holds their saved
        /// values.
        /// </summary>
        private void SetStartParameters(NativeActivityContext context, XDocument doc)
        {
            SetParameters(context, doc, InArgs, "Parameters");
            InteractiveProxy.AddStartParameters(doc.ToString());
        }

        private void SetGlobalVariables(NativeActivityContext context, XDocument doc)
        {
            SetParameters(context, doc, GlobalVars, "GlobalVariables");
        }

        /// <summary>
        /// Any failure is ignored, and File.Delete does nothing when the file does not exist.
        /// </summary>
        private void deleteTempFile(string strPath)
        {
            try
            {
                File.Delete(strPath);
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Disposes the runspace and drops the host and results-handler references; a second call
        /// finds the fields null and does nothing.
        /// </summary>
        public void Close()
        {
            if (this.m_RSpace != null)
            {
                this.m_RSpace.Dispose();
                this.m_RSpace = null;
            }

            if (this.m_resultsHandler != null)
            {
                this.m_resultsHandler = null;
            }

            if (this.m_host != null)
            {
                this.m_host = null;
            }
        }

        /// <summary>
        /// Prepares the stored policy with the current values and runs it synchronously as a nested
        /// workflow, sharing this activity's host, events, policy and runspace objects.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {

            try
            {
                //first delete temp file of policy xaml if exists.  If exists and policy not be updated, cached policy would be used.   
                deleteTempFile(System.IO.Path.Combine(FileUtils.LogPath, this.RunPolicyId + ".amp"));

                // Parse throws on a null PolicyXaml, and the catch below reports it.
                XDocument doc = XDocument.Parse(PolicyXaml);
                Dictionary<string, object> workflowArgs = new Dictionary<string, object>();

                // The root ID attribute of the policy document becomes the nested workflow's
                // PolicyGUID input.
                workflowArgs.Add("PolicyGUID", doc.Root.Attribute("ID").Value.ToString());
                // The nested workflow gets the same host, results handler, events, policy and
                // runspace objects, so its output goes through the same channels as this
                // activity's.
                workflowArgs.Add("PSHost", m_host);
                workflowArgs.Add("ResHandler", m_resultsHandler);
                workflowArgs.Add("ScriptEvents", m_scriptEvents);
                workflowArgs.Add("Policy", m_policy);
                workflowArgs.Add("Runspace", m_runspace);

                //Set the start parameters in the xaml
                SetStartParameters(context, doc);

                //Set the global variables in the xaml
                SetGlobalVariables(context, doc);

                //Load the activity from the xaml
                Activity workflow = ActivityXamlServices.Load(doc.Root.Element(ns + "Activity").CreateReader());

                //Define the incoming arguments for the execution
                DynamicActivityProperty scriptEngineProperty = new DynamicActivityProperty();
                // Each input passed to Invoke needs a matching argument on the workflow, so every
                // host object gets a dynamic InArgument<Object> property. The loaded activity must
                // be a DynamicActivity, or the cast throws into the catch.
                scriptEngineProperty.Name = "PSHost";
                scriptEngineProperty.Type = typeof(InArgument<Object>);
                ((DynamicActivity)workflow).Properties.Add(scriptEngineProperty);
                DynamicActivityProperty scriptResultsHandlerProperty = new DynamicActivityProperty();
                scriptResultsHandlerProperty.Name = "ResHandler";
                scriptResultsHandlerProperty.Type = typeof(InArgument<Object>);
                ((DynamicActivity)workflow).Properties.Add(scriptResultsHandlerProperty);
                DynamicActivityProperty scriptEventsProperty = new DynamicActivityProperty();
                scriptEventsProperty.Name = "ScriptEvents";
                scriptEventsProperty.Type = typeof(InArgument<Object>);
                ((DynamicActivity)workflow).Properties.Add(scriptEventsProperty);
                DynamicActivityProperty policyProperty = new DynamicActivityProperty();
                policyProperty.Name = "Policy";
                policyProperty.Type = typeof(InArgument<Object>);
                ((DynamicActivity)workflow).Properties.Add(policyProperty);
                DynamicActivityProperty runspaceProperty = new DynamicActivityProperty();
                runspaceProperty.Name = "Runspace";
                runspaceProperty.Type = typeof(InArgument<Object>);
                ((DynamicActivity)workflow).Properties.Add(runspaceProperty);

                //Define the workflow invoker
                WorkflowInvoker invoker = new WorkflowInvoker(workflow);

                //Execute the activity; it shares the parent's runspace, so the parent waits for it
                invoker.Invoke(workflowArgs);
                // Runs only after Invoke returns normally; when the nested run throws, the catch
                // is reached without releasing the host references.
                Close();

                //Get the policy guid and add to the start object
                InteractiveProxy.StartObjParameters.PolicyGUID = (string)context.DataContext.GetProperties().Find("PolicyGUID", false).GetValue(context.DataContext);
            }
            catch (Exception ex)
            {
                // Failures from preparation, loading or the nested run are passed to OnException
                // instead of being rethrown here.
                m_scriptEvents.OnException(ex);
            }

        }
    }

}
