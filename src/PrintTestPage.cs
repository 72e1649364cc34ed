/*
 * Workflow activity that sends a printer name to the base script runner. Execute resets the
 * inherited parameter dictionary, adds PrinterName with its item property, links PrinterName_Item
 * under the same key, binds the Int32 Result and runs the list through ExecuteDebug.
 */
using System;
using System.Activities;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class PrintTestPage : ScriptActivity
    {

        // INPUT PROPERTIES (IE NOT BUILT)
        public InArgument<string> PrinterName { get; set; }
        public string PrinterName_DisplayArg { get; set; }
        public InArgument<object> PrinterName_Item { get; set; }
        public string PrinterName_ItemProp { get; set; }

        public PrintTestPage()
            : base()
        {
            DisplayName = Activity_ResourceText.PrintTestPage_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // The design-time display text is what gets validated here.
            ValidateRequiredString(metadata, Activity_ResourceText.PrintTestPage_IP_PrinterName_Label, PrinterName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            var Arguments = new System.Collections.Generic.List<ScriptArgument>();
            m_dicRunParameters.Clear();
            Arguments.Add(new ScriptArgument("PrinterName", PrinterName_ItemProp, typeof(string), PrinterName.Get(context), PrinterName.Direction.ToString(), true));
            // The linked object shares the key "PrinterName" with the argument added just above.
            AddLinkedOjbect("PrinterName", PrinterName_Item.Get(context));
            Arguments.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));
            ExecuteDebug(Arguments);
        }
    }
}
