/*
 * Workflow activity with no inputs that asks the inherited ExecuteDebug for a collection of
 * resource pools, a row count and Result. CacheMetadata does only the base registration, and
 * Execute builds three output arguments.
 */
using System.Collections.Generic;
using System.Activities;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using GVCommon;

namespace PolicyExecutor
{
    // @"Lists available resource pools."
    public sealed class ListResourcePoolInformation : ScriptActivity
    {
        public OutArgument<IEnumerable<object>> ResourcePool { get; set; }
        public OutArgument<int> ResourcePoolRowCount { get; set; }

        public ListResourcePoolInformation()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.ListResourcePoolInformation_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // With no inputs to check, only the base call remains; without it the public
            // OutArguments would not be registered with the runtime.
            base.CacheMetadata(metadata);
        }
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> listScriptArgument = new List<ScriptArgument>();
            // The dictionary is cleared even though no linked object is added afterwards.
            m_dicRunParameters.Clear();
            listScriptArgument.Add(new ScriptArgument("ResourcePool", typeof(IEnumerable<object>), context, ResourcePool, false));
            listScriptArgument.Add(new ScriptArgument("ResourcePoolRowCount", typeof(int), context, ResourcePoolRowCount, false));
            listScriptArgument.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            ExecuteDebug(listScriptArgument);
        }
    }
}
