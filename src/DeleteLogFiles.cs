/*
 * Passes a site name and a day count to the inherited script engine, choosing the run path by an
 * OS flag. The constructor stores the result of OSDetection.isVistaOrAbove as the default
 * IsVistaOrAbove value. Execute clears the run parameter dictionary and adds the inputs. When the
 * flag is false it binds two outputs and calls ExecuteDebug; when it is true it binds four outputs
 * and calls Execute64bit with no runspace type and XML output.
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
    public sealed class DeleteLogFiles : ScriptActivity
    {

        public DeleteLogFiles()
        {
            this.DisplayName = "Delete Log Files";

            // The bool converts implicitly to an InArgument<bool> literal, so the OS check runs
            // once when the activity object is built. Execute reads that stored value unless the
            // workflow binds something else.
            IsVistaOrAbove = OSDetection.isVistaOrAbove();
        }
        
        public InArgument<string> SiteName { get; set; }
        public string SiteName_DisplayArg { get; set; }
        public InArgument<object> SiteName_Item { get; set; }
        public string SiteName_ItemProp { get; set; }

        public InArgument<int> Days { get; set; }
        public string Days_DisplayArg { get; set; }
        public InArgument<object> Days_Item { get; set; }
        public string Days_ItemProp { get; set; }
        public InArgument<bool> IsVistaOrAbove { get; set; }

        public OutArgument<string> OutPut_64 { get; set; }
        public OutArgument<string> ResultString { get; set; }
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, "Site Name", SiteName_DisplayArg);
            // Days is checked through both its display text and its argument, with 1 passed in as
            // the bound.
            ValidateRequiredNumberGreaterThanValue(metadata, "Days", Days_DisplayArg, Days, 1);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

			lstArgs.Add(new ScriptArgument("SiteName", SiteName_ItemProp, typeof (string), SiteName.Get(context), SiteName.Direction.ToString(), true));
			AddLinkedOjbect("SiteName", SiteName_Item.Get(context));
lstArgs.Add(new ScriptArgument("Days", Days_ItemProp, typeof (int), Days.Get(context), Days.Direction.ToString(), true));
			AddLinkedOjbect("Days", Days_Item.Get(context));
// The flag uses the overload without an item property and gets no linked item.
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
                // OutPut_64 and Results_x64 are bound only on this branch; on the other branch
                // this method leaves them unbound.
                lstArgs.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
                lstArgs.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
                lstArgs.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64, false));
                lstArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

                Execute64bit(lstArgs, ExecutionEngineEnums.RunspaceType.rtNone, ScriptActivity.OutputType.Xml);
            }
        }
    }
}
