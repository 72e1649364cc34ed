/*
 * Defines a workflow activity with no inputs that binds a DefaultBrowser string output and a
 * Result code, then hands both to the inherited ExecuteDebug runner.
 */
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class GetDefaultBrowser : ScriptActivity
    {
        public GetDefaultBrowser() : base()
        {
            DisplayName = GVCommon.Activity_ResourceText.GetDefaultBrowser_DisplayName;
        }

        public OutArgument<string> DefaultBrowser { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata); // For ACtivityValidationService
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> parameters = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

            // The output is a single string, yet its formatter receives the names Account and
            // Browser, with "DefaultBrowser" as the last argument.
            parameters.Add(new ScriptArgument("DefaultBrowser", typeof(string), context, DefaultBrowser, false,  new ResultsFormatterDic(new string[]{"Account","Browser"}, "DefaultBrowser")));
            parameters.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            ExecuteDebug(parameters);
        }
    }
}
