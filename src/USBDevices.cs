/*
 * Workflow activity with no inputs that returns a USBDevicesInfo list and a Result code through
 * ExecuteDebug, after clearing m_dicRunParameters.
 */
using GVCommon;
using System.Collections.Generic;
using System.Activities;
using System;

namespace PolicyExecutor
{
    public sealed class USBDevices : ScriptActivity
    {
        public USBDevices()
        {
            this.DisplayName = Activity_ResourceText.USBDevices_DisplayName;
        }

        public OutArgument<IEnumerable<object>> USBDevicesInfo { get; set; }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgs = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

            // Outputs
            lstScriptArgs.Add(new ScriptArgument("USBDevicesInfo", typeof(System.Collections.Generic.IEnumerable<System.Object>), context, this.USBDevicesInfo, false));


            // USBDevicesInfo, bound above, gets no ResultsFormatterDic, so unlike PhysicalMemory
            // and Processor no field list is given.
            lstScriptArgs.Add(new ScriptArgument("Result", typeof(System.Int32), context, this.Result, false));

            this.ExecuteDebug(
            lstScriptArgs);
        }
    }


}
