/*
 * Workflow activity with no inputs of its own: Execute clears the shared run-parameter dictionary
 * and passes a single int Result entry, bound to the inherited Result argument, to ExecuteDebug.
 */
using System.Collections.Generic;
using System.Management.Automation;
using System.Activities;
using System.Activities.Statements;
using System.ComponentModel;
using GVCommon;
using CloudSAAS.Shared.Model;

namespace PolicyExecutor
{
    #region Close Session
    public sealed class TelnetCloseSession : ScriptActivity
    {
        public TelnetCloseSession()
        {
            DisplayName = Activity_ResourceText.TelnetCloseSession_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Only the base registration runs; this class has nothing of its own to validate.
            base.CacheMetadata(metadata);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> scriptParams = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            scriptParams.Add(new ScriptArgument("Result", typeof(int), context, this.Result));
            ExecuteDebug(scriptParams);
        }
    }
    #endregion

}
