/*
 * Workflow activity that hands a Printer value to the base script runner. Execute clears the
 * inherited parameter dictionary, adds the Printer argument with Printer_ItemProp, links the
 * Printer_Item object under the key "Printer", binds the Int32 Result and calls ExecuteDebug.
 */
using System;
using System.Activities;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class MapPrinter : ScriptActivity
    {
        // INPUT PROPERTIES (IE NOT BUILT)
        public InArgument<string> Printer { get; set; }
        public string Printer_DisplayArg { get; set; }
        public InArgument<object> Printer_Item { get; set; }
        public string Printer_ItemProp { get; set; }

        public MapPrinter()
            : base()
        {
            DisplayName = Activity_ResourceText.MapPrinter_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Printer_DisplayArg is checked because the Printer argument's value is not readable
            // while metadata is cached.
            ValidateRequiredString(metadata, Activity_ResourceText.MapPrinter_IP_Printer_Label, Printer_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            var Arguments = new System.Collections.Generic.List<ScriptArgument>();
            m_dicRunParameters.Clear();
            Arguments.Add(new ScriptArgument("Printer", Printer_ItemProp, typeof(string), Printer.Get(context), Printer.Direction.ToString(), true));
            AddLinkedOjbect("Printer", Printer_Item.Get(context));
            Arguments.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));
            ExecuteDebug(Arguments);
        }
    }
}
