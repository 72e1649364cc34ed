/*
 * Workflow activity with no inputs that returns a ProcessorInfo list and a Result code. Execute
 * clears m_dicRunParameters and binds ProcessorInfo with a ResultsFormatterDic listing thirteen
 * field names, Name through UpgradeMethod, under the key "ProcessorInfo". It then adds Result and
 * calls ExecuteDebug.
 */
using GVCommon;
using System.Collections.Generic;
using System.Activities;

namespace PolicyExecutor
{
    public sealed class Processor : ScriptActivity
    {
        public Processor()
        {
            this.DisplayName = Activity_ResourceText.Processor_DisplayName;
        }

        public OutArgument<IEnumerable<object>> ProcessorInfo { get; set; }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgs = new List<ScriptArgument>();

            // Cleared before any argument is added.
            m_dicRunParameters.Clear();

            // Outputs
            lstScriptArgs.Add(new ScriptArgument("ProcessorInfo", typeof(System.Collections.Generic.IEnumerable<System.Object>), context, this.ProcessorInfo, false, new ResultsFormatterDic(
                                new string[] {"Name", "Manufacturer", "DeviceID", "Description", "Family", "CurrentClockSpeed", 
                                "MaxClockSpeed", "L2CacheSize", "L3CacheSize", "NumberOfCores",
                                "NumberOfLogicalProcessors","SocketDesignation", "UpgradeMethod" }, "ProcessorInfo")));
            

            // The only output without a formatter; it comes from ScriptActivity.
            lstScriptArgs.Add(new ScriptArgument("Result", typeof(System.Int32), context, this.Result, false));

            this.ExecuteDebug(lstScriptArgs);

        }
    }


}
