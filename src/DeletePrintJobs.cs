/*
 * Workflow activity that forwards a printer name to the base script runner through ExecuteDebug.
 * Execute resets the inherited parameter dictionary, adds the PrinterName argument with
 * PrinterName_ItemProp, records the linked item and binds the Int32 Result before running.
 */
using System;
using System.Activities;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class DeletePrintJobs : ScriptActivity
    {

        // INPUT PROPERTIES (IE NOT BUILT)
        public InArgument<string> PrinterName { get; set; }
        public string PrinterName_DisplayArg { get; set; }
        public InArgument<object> PrinterName_Item { get; set; }
        public string PrinterName_ItemProp { get; set; }

        public DeletePrintJobs()
            : base()
        {
            DisplayName = Activity_ResourceText.DeletePrintJobs_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Validation uses PrinterName_DisplayArg rather than PrinterName, since in-argument
            // values only exist at run time.
            ValidateRequiredString(metadata, Activity_ResourceText.DeletePrintJobs_IP_PrinterName_Label, PrinterName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            var Arguments = new System.Collections.Generic.List<ScriptArgument>();
            m_dicRunParameters.Clear();
            Arguments.Add(new ScriptArgument("PrinterName", PrinterName_ItemProp, typeof(string), PrinterName.Get(context), PrinterName.Direction.ToString(), true));
            AddLinkedOjbect("PrinterName", PrinterName_Item.Get(context));
            // Result is added last and bound to this activity's Result through the context, with
            // its final flag false, unlike the input argument.
            Arguments.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));
            ExecuteDebug(Arguments);
        }
    }
}
