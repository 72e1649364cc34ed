using System;
using System.Collections.Generic;
using System.Linq;
using GVCommon;
using System.Activities;

namespace PolicyExecutor
{
    /// <summary>
    /// Workflow activity that reads baseboard details through a script and returns them as separate
    /// outputs.
    /// </summary>
    public sealed class BaseBoard : ScriptActivity
    {
        #region Constructor

        public BaseBoard()
        {
            this.DisplayName = Activity_ResourceText.BaseBoard_DisplayName;
        }   // end of Constructor()

        #endregion

        #region Activity Design Properties

        //Result value comes from ScriptActivity

        //Out Arguments
        public OutArgument<string> Name { get; set; }
        public OutArgument<string> Manufacturer { get; set; }
        public OutArgument<string> Product { get; set; }
        public OutArgument<string> SerialNumber { get; set; }
        public OutArgument<string> Status { get; set; }
        public OutArgument<string> Version { get; set; }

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
            arguments.Add(new ScriptArgument("Name", typeof(string), context, this.Name, false));
            // Argument names must match the output names the script sets, or the values are not
            // returned.
            arguments.Add(new ScriptArgument("Manufacturer", typeof(string), context, this.Manufacturer, false));
            arguments.Add(new ScriptArgument("Product", typeof(string), context, this.Product, false));
            arguments.Add(new ScriptArgument("SerialNumber", typeof(string), context, this.SerialNumber, false));
            arguments.Add(new ScriptArgument("Status", typeof(string), context, this.Status, false));
            arguments.Add(new ScriptArgument("Version", typeof(string), context, this.Version, false));
            arguments.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));

            //...execute the debug script
            ExecuteDebug(arguments);
        }

        #endregion
    }   // end of BaseBoard
}
