/*
 * Passes a site name to the inherited script engine, with the run path chosen by an OS flag that
 * the constructor sets from OSDetection.isVistaOrAbove. CacheMetadata requires designer text for
 * the site name. Execute clears the run parameter dictionary and adds the site name with its
 * linked item, plus the flag. When the flag is false it binds Result and ResultString and calls
 * ExecuteDebug; when it is true it binds four outputs and calls Execute64bit with no runspace type
 * and XML output.
 */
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

    public sealed class RestartSite : ScriptActivity
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public RestartSite()
        {
            this.DisplayName = "Restart Site";
            // The detected bool is stored as a literal argument when the object is built, so
            // Execute reads that value unless the workflow binds another.
            IsVistaOrAbove = OSDetection.isVistaOrAbove();
        }

#region Properties (User Inputs)

        public InArgument<string> SiteName { get; set; }
        public string SiteName_DisplayArg { get; set; }
        public InArgument<object> SiteName_Item { get; set; }
        public string SiteName_ItemProp { get; set; }

#endregion

#region Properties (Activity Returns)

        public OutArgument<string> OutPut_64 { get; set; }
        public OutArgument<string> ResultString { get; set; }
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }
        /// <summary>
        /// IsVistaOrAbove sits among the returns but is an input, and it decides the branch in
        /// Execute.
        /// </summary>
        public InArgument<bool> IsVistaOrAbove { get; set; }

#endregion
        
#region Overridden CacheMetaData

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, "Site Name", SiteName_DisplayArg);
        }

#endregion		

#region Overridden Execute

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
			
            // This method gets called when the activity is executed inside a workflow at runtime.
            m_dicRunParameters.Clear();
			lstArgs.Add(new ScriptArgument("SiteName", SiteName_ItemProp, typeof (string), SiteName.Get(context), SiteName.Direction.ToString(), true));
			AddLinkedOjbect("SiteName", SiteName_Item.Get(context));
// The flag also goes to the script, with no item property and no linked item.
lstArgs.Add(new ScriptArgument("IsVistaOrAbove", typeof(string), IsVistaOrAbove.Get(context), IsVistaOrAbove.Direction.ToString(), true, false));

            // if OSVersion is below 6.0, then run the 32bit runspace code. (using defaults)
            if (IsVistaOrAbove.Get(context) == false)
            {
                lstArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
                lstArgs.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));

                ExecuteDebug(lstArgs);
            }
            // load the 64bit OS runspace environment here.
            else
            {
                // OutPut_64 and Results_x64 are bound only on this branch.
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
