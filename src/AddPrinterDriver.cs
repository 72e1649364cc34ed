/*
 * Workflow activity that turns a printer-server value into script arguments and runs them through
 * one of two base-class paths. Execute clears the inherited parameter dictionary, adds
 * PrinterServer and its linked item, and binds the Int32 Result. RunAsType then chooses which path
 * runs.
 */
using System;
using System.Activities;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class AddPrinterDriver : ScriptActivity
    {

        // INPUT PROPERTIES (IE NOT BUILT)
        public InArgument<string> PrinterServer { get; set; }
        public string PrinterServer_DisplayArg { get; set; }
        public InArgument<object> PrinterServer_Item { get; set; }
        public string PrinterServer_ItemProp { get; set; }

        [RequiredArgument]
        public InArgument<string> RunAsType { get; set; }

        public AddPrinterDriver()
            : base()
        {
            DisplayName = Activity_ResourceText.AddPrinterDriver_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Only PrinterServer gets the required-string check; RunAsType is covered by its
            // RequiredArgument attribute.
            ValidateRequiredString(metadata, Activity_ResourceText.AddPrinterDriver_IP_PrinterServer_Label, PrinterServer_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            var Arguments = new System.Collections.Generic.List<ScriptArgument>();
            m_dicRunParameters.Clear();
            Arguments.Add(new ScriptArgument("PrinterServer", PrinterServer_ItemProp, typeof(string), PrinterServer.Get(context), PrinterServer.Direction.ToString(), true));
            AddLinkedOjbect("PrinterServer", PrinterServer_Item.Get(context));
            Arguments.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));

            // RunAsType is wrapped but never added to Arguments; it only picks the branch and
            // supplies the run-as string.
            var passedRunAsType = new ScriptArgument("RunAsType", typeof(string), RunAsType.Get(context), RunAsType.Direction.ToString(), true);
            // The match ignores case, so "designer" takes the debug path, while any other value,
            // such as "CLU", is passed through unchanged.
            if (((string)passedRunAsType.Value).Equals("Designer", StringComparison.OrdinalIgnoreCase))
            {
                ExecuteDebug(Arguments);
            }
            else
            {
                ExecuteAsLoggedOnUser(Arguments, (string)passedRunAsType.Value);
            }
        }

    }

}
