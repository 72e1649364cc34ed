/*
 * Workflow activity with no inputs that returns a PhysicalMemoryInfo list and a Result code.
 * Execute clears m_dicRunParameters and binds PhysicalMemoryInfo with a ResultsFormatterDic naming
 * seven fields, Description through DataWidth, under the key "PhysicalMemoryInfo". It then adds
 * Result and calls ExecuteDebug.
 */
using GVCommon;
using System.Collections.Generic;
using System.Activities;
using System;

namespace PolicyExecutor
{
    public sealed class PhysicalMemory : ScriptActivity
    {
        public PhysicalMemory()
        {
            this.DisplayName = Activity_ResourceText.PhysicalMemory_DisplayName;
        }

        public OutArgument<IEnumerable<object>> PhysicalMemoryInfo { get; set; }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgs = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

            // Outputs
            lstScriptArgs.Add(new ScriptArgument("PhysicalMemoryInfo", typeof(System.Collections.Generic.IEnumerable<System.Object>), context, this.PhysicalMemoryInfo, false,
                                new ResultsFormatterDic(new string[] { "Description", "BankLabel", "Capacity", "FormFactor", "TypeDetail", "Status", "DataWidth" }, "PhysicalMemoryInfo")));
            

            // Result is inherited from ScriptActivity and is given no formatter.
            lstScriptArgs.Add(new ScriptArgument("Result", typeof(System.Int32), context, this.Result, false));

            this.ExecuteDebug(
            lstScriptArgs);

        }
    }


}
