/*
 * Workflow activity with no inputs of its own whose work is done by the base script runner.
 * Execute passes the inherited AssemblyName value, then binds the PrintQueueData output and the
 * Int32 Result through the context before calling ExecuteDebug.
 */
using System;
using System.Activities;
using GVCommon;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class GetPrintQueueStatistics : ScriptActivity
    {
        // OUTPUT PROPERTIES (IE BUILT)
        public OutArgument<IEnumerable<object>> PrintQueueData { get; set; }

        public GetPrintQueueStatistics()
            : base()
        {
            DisplayName = Activity_ResourceText.GetPrintQueueStatistics_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // No required-string check is made, as there is no input property to validate.
            base.CacheMetadata(metadata);
        }

        protected override void Execute(NativeActivityContext context)
        {
            var Arguments = new System.Collections.Generic.List<ScriptArgument>();
            m_dicRunParameters.Clear();
            Arguments.Add(new ScriptArgument("AssemblyName", typeof(string), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));
            // The output is typed as IEnumerable<object>, matching the declared property.
            Arguments.Add(new ScriptArgument("PrintQueueData", typeof(IEnumerable<object>), context, this.PrintQueueData, false));
            Arguments.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));
            ExecuteDebug(Arguments);
        }
    }
}
