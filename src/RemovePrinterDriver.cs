/*
 * Workflow activity that passes a printer driver name to the base script runner. Execute starts
 * from an empty inherited parameter dictionary, adds the PrinterDriverName argument using
 * PrinterDriverName_ItemProp, links PrinterDriverName_Item under the same key, binds the Int32
 * Result and calls ExecuteDebug, the only path here.
 */
using System;
using System.Activities;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class RemovePrinterDriver : ScriptActivity
    {
        // INPUT PROPERTIES (IE NOT BUILT)
        public InArgument<string> PrinterDriverName { get; set; }
        public string PrinterDriverName_DisplayArg { get; set; }
        public InArgument<object> PrinterDriverName_Item { get; set; }
        public string PrinterDriverName_ItemProp { get; set; }


        public RemovePrinterDriver()
            : base()
        {
            DisplayName = Activity_ResourceText.RemovePrinterDriver_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Checks the design-time text in PrinterDriverName_DisplayArg, since the in-argument
            // cannot be evaluated while metadata is cached.
            ValidateRequiredString(metadata, Activity_ResourceText.RemovePrinterDriver_IP_PrinterDriverName_Label, PrinterDriverName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            var Arguments = new System.Collections.Generic.List<ScriptArgument>();
            // Cleared before AddLinkedOjbect so a previous run's entries do not remain.
            m_dicRunParameters.Clear();
            Arguments.Add(new ScriptArgument("PrinterDriverName", PrinterDriverName_ItemProp, typeof(string), PrinterDriverName.Get(context), PrinterDriverName.Direction.ToString(), true));
            AddLinkedOjbect("PrinterDriverName", PrinterDriverName_Item.Get(context));
            Arguments.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));
            ExecuteDebug(Arguments);
        }
    }
}
