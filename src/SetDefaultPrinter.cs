/*
 * Workflow activity that sets up a PrinterName argument, its linked item and the Int32 Result,
 * then picks an execution path by process identity. When ApplicationLoader reports running as
 * system, the list goes to ExecuteAsLoggedOnUser with the fixed run-as type "CLU"; otherwise
 * ExecuteDebug runs it.
 */
using System;
using System.Activities;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class SetDefaultPrinter : ScriptActivity
    {

        // INPUT PROPERTIES (IE NOT BUILT)
        public InArgument<string> PrinterName { get; set; }
        public string PrinterName_DisplayArg { get; set; }
        public InArgument<object> PrinterName_Item { get; set; }
        public string PrinterName_ItemProp { get; set; }


        public SetDefaultPrinter()
            : base()
        {
            DisplayName = Activity_ResourceText.SetDefaultPrinter_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // The design-time PrinterName_DisplayArg text is validated, not the runtime value.
            ValidateRequiredString(metadata, Activity_ResourceText.SetDefaultPrinter_IP_PrinterName_Label, PrinterName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            var Arguments = new System.Collections.Generic.List<ScriptArgument>();
            m_dicRunParameters.Clear();
            Arguments.Add(new ScriptArgument("PrinterName", PrinterName_ItemProp, typeof(string), PrinterName.Get(context), PrinterName.Direction.ToString(), true));
            AddLinkedOjbect("PrinterName", PrinterName_Item.Get(context));
            Arguments.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));

            // Unlike AddPrinterDriver, the run-as type here is fixed rather than read from an
            // input.
            if (ApplicationLoader.IsRunningAsSystem()) { ExecuteAsLoggedOnUser(Arguments, "CLU"); }
            else { ExecuteDebug(Arguments); }
        }
    }
}
