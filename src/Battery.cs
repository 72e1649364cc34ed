using System;
using System.Collections.Generic;
using System.Linq;
using GVCommon;
using System.Activities;
using log4net;

namespace PolicyExecutor
{
    /// <summary>
    /// Workflow activity that returns battery details gathered by a script as a collection of
    /// objects.
    /// </summary>
    public sealed class Battery : ScriptActivity
    {
        #region Constructor

        public Battery()
        {
            this.DisplayName = Activity_ResourceText.Battery_DisplayName;
        }   // end of Constructor()

        #endregion

        #region Activity Design Properties

        //Result value comes from ScriptActivity

        //Out Arguments
        public OutArgument<IEnumerable<object>> BatteryInfo { get; set; }

        #endregion

        #region ScriptActivity Implementation

        protected override void Execute(NativeActivityContext context)
        {
            //Local variables
            List<ScriptArgument> arguments = new List<ScriptArgument>();

            //...get all the parameters for processing
            m_dicRunParameters.Clear();

            //...set result parameters
            //values of ScriptAgument must be same names as used in .ps script
            arguments.Add(new ScriptArgument("BatteryInfo", typeof(IEnumerable<object>), context, this.BatteryInfo, false, new ResultsFormatterDic
                (new string[6] { "Name", "Caption", "Description", "EstimatedChargeRemaining", "EstimatedRunTime", "BatteryStatus" }, "Battery")));
            // Result is added after BatteryInfo; the formatter above lists the fields kept for
            // each battery.
            arguments.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));

            //...execute the debug script
            ExecuteDebug(arguments);

        }   // end of Execute(context)

        #endregion

    }   // end of Battery
}
