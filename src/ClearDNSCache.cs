/*
 * Defines a workflow activity with no inputs of its own: CacheMetadata adds nothing to the base
 * checks, and Execute clears the shared run-parameter dictionary and hands ExecuteDebug a list
 * holding only the integer Result slot.
 */
using System.Activities;
using System.Collections.Generic;
using GVCommon;
using System.Activities.Expressions;


namespace PolicyExecutor
{
    public sealed class ClearDNSCache : ScriptActivity
    {
        public ClearDNSCache() : base()
        {
            DisplayName = Activity_ResourceText.ClearDNSCache_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgs = new List<ScriptArgument>();
            //resets Run Parameters Dictionary
            m_dicRunParameters.Clear();

            lstScriptArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            ExecuteDebug(lstScriptArgs);
        }
    }
}
