/*
 * Workflow activity that passes a printer name to the base script runner. Execute builds the
 * PrinterName argument, registers the linked item under the same key, binds the Int32 Result and
 * hands the list to ExecuteDebug, its only execution path.
 */
using System;
using System.Activities;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class CancelPrintJobs : ScriptActivity
    {

        // INPUT PROPERTIES (IE NOT BUILT)
        public InArgument<string> PrinterName { get; set; }
        public string PrinterName_DisplayArg { get; set; }
        public InArgument<object> PrinterName_Item { get; set; }
        public string PrinterName_ItemProp { get; set; }

        public CancelPrintJobs()
            : base()
        {
            DisplayName = Activity_ResourceText.CancelPrintJobs_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // The check receives the design-time display text, because argument values cannot be
            // read while metadata is cached.
            ValidateRequiredString(metadata, Activity_ResourceText.CancelPrintJobs_IP_PrinterName_Label, PrinterName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            var Arguments = new System.Collections.Generic.List<ScriptArgument>();
            // Emptied first so entries from an earlier execution of this instance are gone before
            // AddLinkedOjbect runs.
            m_dicRunParameters.Clear();
            Arguments.Add(new ScriptArgument("PrinterName", PrinterName_ItemProp, typeof(string), PrinterName.Get(context), PrinterName.Direction.ToString(), true));
            AddLinkedOjbect("PrinterName", PrinterName_Item.Get(context));
            Arguments.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));
            ExecuteDebug(Arguments);
        }
    }
}
