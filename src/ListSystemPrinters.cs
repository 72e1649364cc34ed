/*
 * Workflow activity with no inputs of its own whose work is done by the base script runner.
 * Execute sends the inherited AssemblyName value, binds the AvailablePrinterList output and the
 * Int32 Result through the context, then calls ExecuteDebug.
 */
using System;
using System.Activities;
using GVCommon;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class ListSystemPrinters : ScriptActivity
    {
        // OUTPUT PROPERTIES (IE BUILT)
        public OutArgument<IEnumerable<object>> AvailablePrinterList { get; set; }

        public ListSystemPrinters()
            : base()
        {
            DisplayName = Activity_ResourceText.ListSystemPrinters_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Only base metadata is registered; there is no input string here to check.
            base.CacheMetadata(metadata);
        }

        protected override void Execute(NativeActivityContext context)
        {
            var Arguments = new System.Collections.Generic.List<ScriptArgument>();
            m_dicRunParameters.Clear();
            // AssemblyName comes from the base class and is read through the context at run time.
            Arguments.Add(new ScriptArgument("AssemblyName", typeof(string), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));
            Arguments.Add(new ScriptArgument("AvailablePrinterList", typeof(IEnumerable<object>), context, this.AvailablePrinterList, false));
            Arguments.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));
            ExecuteDebug(Arguments);
        }
    }
}
