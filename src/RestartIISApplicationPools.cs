#region Using
using System.Activities;
using System.Collections.Generic;
using PolicyExecutor.Utils;

#endregion
namespace PolicyExecutor
{
    /// <summary>
    /// This class inherits from ScriptActivity, which is what allows it to
    /// be seen inside the Activity Library Explorer.
    /// </summary> 

    public sealed class RestartIISApplicationPools : ScriptActivity
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public RestartIISApplicationPools()
        {
            // This activity takes no user inputs. Only the OS flag is passed to the script.
            this.DisplayName = "Restart IIS Application Pools";
            // This is evaluated when the activity is constructed, not when it executes.
            IsVistaOrAbove = OSDetection.isVistaOrAbove();
        }

#region Properties (Activity Returns)

        public OutArgument<string> OutPut_64 { get; set; }
        public OutArgument<string> ResultString { get; set; }
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }
        public InArgument<bool> IsVistaOrAbove { get; set; }

#endregion
        
#region Overridden CacheMetaData

        /// <summary>
        /// There is nothing to validate because there are no required inputs. The override only
        /// calls the base method.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
        }

#endregion		

#region Overridden Execute

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
			
            // This method gets called when the activity is executed inside a workflow at runtime.
            m_dicRunParameters.Clear();
            // The flag is passed as a string and also chooses the branch below.
            lstArgs.Add(new ScriptArgument("IsVistaOrAbove", typeof(string), IsVistaOrAbove.Get(context), IsVistaOrAbove.Direction.ToString(), true, false));

            // if OSVersion is below 6.0, then run the 32bit runspace code. (using defaults)
            if (IsVistaOrAbove.Get(context) == false)
            {
                // The default runspace fills only Result and ResultString.
                lstArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
                lstArgs.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));

                ExecuteDebug(lstArgs);
            }
            // load the 64bit OS runspace environment here.
            else
            {
                // The 64-bit runspace also fills OutPut_64 and Results_x64, parsed as XML.
                lstArgs.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
                lstArgs.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
                lstArgs.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64, false));
                lstArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

                Execute64bit(lstArgs, ExecutionEngineEnums.RunspaceType.rtNone, ScriptActivity.OutputType.Xml);
            }
        }
#endregion
    }
}
