/*
 * Passes a site name to the inherited script engine, choosing the run path by an OS flag that the
 * constructor sets from OSDetection.isVistaOrAbove. CacheMetadata requires designer text for the
 * site name. Execute clears the run parameter dictionary and adds the site name and the flag. It
 * then binds LogPath with the other outputs and calls ExecuteDebug when the flag is false, or
 * Execute64bit with no runspace type and XML output when it is true.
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

    public sealed class GetLogFilePath : ScriptActivity
    {

        public GetLogFilePath()
        {
            this.DisplayName = "Get Log File Path";

            // Implicit conversion stores the detected bool as a literal argument, evaluated once
            // when the activity object is created.
            IsVistaOrAbove = OSDetection.isVistaOrAbove();
        }
        public InArgument<string> SiteName { get; set; }
        public string SiteName_DisplayArg { get; set; }
        public InArgument<object> SiteName_Item { get; set; }
        public string SiteName_ItemProp { get; set; }
        
        public InArgument<bool> IsVistaOrAbove { get; set; }

        /// <summary>
        /// LogPath is bound as an output on both branches of Execute, unlike OutPut_64 and
        /// Results_x64.
        /// </summary>
        public OutArgument<string> LogPath { get; set; }
        public OutArgument<string> OutPut_64 { get; set; }
        public OutArgument<string> ResultString { get; set; }
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, "Site Name", SiteName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();

            // This method gets called when the activity is executed inside a workflow at runtime.
            m_dicRunParameters.Clear();
			lstArgs.Add(new ScriptArgument("SiteName", SiteName_ItemProp, typeof (string), SiteName.Get(context), SiteName.Direction.ToString(), true));
			AddLinkedOjbect("SiteName", SiteName_Item.Get(context));
// The flag itself is passed to the script as an argument, with no item property and no linked
// item.
lstArgs.Add(new ScriptArgument("IsVistaOrAbove", typeof(string), IsVistaOrAbove.Get(context), IsVistaOrAbove.Direction.ToString(), true, false));

            // if OSVersion is below 6.0, then run the 32bit runspace code. (using defaults)
            if (IsVistaOrAbove.Get(context) == false)
            {
                lstArgs.Add(new ScriptArgument("LogPath", typeof(string), context, LogPath, false));
                lstArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
                lstArgs.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));

                ExecuteDebug(lstArgs);
            }
            // load the 64bit OS runspace environment here.
            else
            {
                lstArgs.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
                // On this branch Result is added last, whereas the false branch adds it right
                // after LogPath.
                lstArgs.Add(new ScriptArgument("LogPath", typeof(string), context, LogPath, false));
                lstArgs.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
                lstArgs.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64, false));
                lstArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

                Execute64bit(lstArgs, ExecutionEngineEnums.RunspaceType.rtNone, ScriptActivity.OutputType.Xml);
            }
        }

    }
}
