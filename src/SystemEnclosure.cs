/*
 * Workflow activity with no inputs that reports nine enclosure properties, all typed as strings,
 * plus a Result code. Execute clears m_dicRunParameters and adds one ScriptArgument per output,
 * using the property name as its key. It then passes the ten entries to ExecuteDebug.
 */
using GVCommon;
using System.Collections.Generic;
using System.Activities;

namespace PolicyExecutor
{
    public sealed class SystemEnclosure : ScriptActivity
    {
        public SystemEnclosure()
        {
            this.DisplayName = Activity_ResourceText.SystemEnclosure_DisplayName;
        }

        /// <summary>
        /// Every output, including LockPresent and PoweredOn, is declared as string and bound as
        /// System.String in Execute, so callers receive text for each of them.
        /// </summary>
        public OutArgument<string> Manufacturer { get; set; }
        public OutArgument<string> Model { get; set; }
        public OutArgument<string> SerialNumber { get; set; }
        public OutArgument<string> SMBIOSAssetTag { get; set; }
        public OutArgument<string> LockPresent { get; set; }
        public OutArgument<string> HeatGeneration { get; set; }
        public OutArgument<string> PoweredOn { get; set; }
        public OutArgument<string> Tag { get; set; }
        public OutArgument<string> SecurityStatus { get; set; }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgs = new List<ScriptArgument>();

            // Cleared before any argument is created, as in the other activities.
            m_dicRunParameters.Clear();

            // Outputs
            lstScriptArgs.Add(new ScriptArgument("Manufacturer", typeof(System.String), context, this.Manufacturer, false));
            lstScriptArgs.Add(new ScriptArgument("Model", typeof(System.String), context, this.Model, false));
            lstScriptArgs.Add(new ScriptArgument("SerialNumber", typeof(System.String), context, this.SerialNumber, false));
            lstScriptArgs.Add(new ScriptArgument("SMBIOSAssetTag", typeof(System.String), context, this.SMBIOSAssetTag, false));
            lstScriptArgs.Add(new ScriptArgument("LockPresent", typeof(System.String), context, this.LockPresent, false));
            lstScriptArgs.Add(new ScriptArgument("HeatGeneration", typeof(System.String), context, this.HeatGeneration, false));
            lstScriptArgs.Add(new ScriptArgument("PoweredOn", typeof(System.String), context, this.PoweredOn, false));
            lstScriptArgs.Add(new ScriptArgument("Tag", typeof(System.String), context, this.Tag, false));
            lstScriptArgs.Add(new ScriptArgument("SecurityStatus", typeof(System.String), context, this.SecurityStatus, false));
            // Result is inherited from ScriptActivity and typed Int32, the only non-string output
            // here.
            lstScriptArgs.Add(new ScriptArgument("Result", typeof(System.Int32), context, this.Result, false));

            // No formatter is supplied for these single-value outputs, unlike the list outputs of
            // PhysicalMemory and Processor.
            this.ExecuteDebug(
            lstScriptArgs);
        }
    }

}
