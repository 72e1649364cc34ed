/*
 * Workflow activity with no inputs whose only output is the inherited Result code. CacheMetadata
 * adds nothing beyond the base call, and Execute clears m_dicRunParameters, adds the Result entry
 * and calls ExecuteDebug.
 */
using GVCommon;
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class SuspendWorkstation : ScriptActivity
    {
        public SuspendWorkstation()
        {
            this.DisplayName = Activity_ResourceText.SuspendWorkstation_DisplayName;
        }

        #region Metadata

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgs = new List<ScriptArgument>();

            // Make sure all our run time parameters are clear.
            this.m_dicRunParameters.Clear();

            // Run-time Output Parameters.
            lstScriptArgs.Add(new ScriptArgument("Result", typeof(System.Int32), context, this.Result, false));

            // The list holds the single Result entry.
            this.ExecuteDebug(lstScriptArgs);
        }
        #endregion
    }

}
