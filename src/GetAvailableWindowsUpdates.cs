/*
 * Defines a workflow activity with no inputs that hands a Result binding and an Updates binding to
 * the inherited ExecuteDebug runner.
 */
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class GetAvailableWindowsUpdates : ScriptActivity
    {
        public GetAvailableWindowsUpdates()
            : base()
        {
            DisplayName = GVCommon.Activity_ResourceText.GetAvailableWindowsUpdates_DisplayName;
        }

        public OutArgument<IEnumerable<object>> Updates { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata); // For ACtivityValidationService
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> parameters = new List<ScriptArgument>();

            // Emptied on every run so nothing left from an earlier Execute of this instance
            // remains.
            m_dicRunParameters.Clear();

            parameters.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));
            // The six names given to ResultsFormatterDic, Title through KBArticle, are the fields
            // formatted for each entry bound to Updates.
            parameters.Add(new ScriptArgument("Updates", typeof(IEnumerable<object>), context, Updates, false, new ResultsFormatterDic(new string[] { "Title", "Description", "Product", "Classification", "MsrcSeverity", "KBArticle" }, "object")));
            ExecuteDebug(parameters);
        }
    }
}
