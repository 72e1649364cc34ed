/*
 * Workflow activity with no inputs of its own that binds a collection of forest sites, a row count
 * and the integer Result, then calls ExecuteDebug through its ScriptActivity base.
 */
using System.Activities;
using System.Collections.Generic;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Security.Cryptography.X509Certificates;

using GVCommon;
using System.Security.Principal;


namespace PolicyExecutor
{
    public sealed class GetSitesInformation : ScriptActivity
    {
        public OutArgument<IEnumerable<object>> ForestSitesArray { get; set; }
        public OutArgument<int> ForestSitesArrayRowCount { get; set; }

        public GetSitesInformation()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.GetSitesInformation_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            arguments.Add(new ScriptArgument("ForestSitesArray", typeof(IEnumerable<object>), context, ForestSitesArray, false));
            // The row count is its own int output, and no count is computed from ForestSitesArray
            // in this class.
            arguments.Add(new ScriptArgument("ForestSitesArrayRowCount", typeof(int), context, ForestSitesArrayRowCount, false));

            arguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(arguments);
        }
    }
}
