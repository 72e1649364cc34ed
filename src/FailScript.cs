/*
 * Runs a script step through ExecuteDebug with no inputs at all, binding only a ScriptStatus
 * output and the Result code to the workflow context.
 */
using System.Activities;
using System.Collections.Generic;
using System.Security.Principal;
using System.Management.Automation;
using System.Security;
using System.ComponentModel;

namespace PolicyExecutor
{
    public sealed class FailScript : ScriptActivity
    {
        public FailScript()
        {
            DisplayName = "Fail Script";
        }

        public OutArgument<string> ScriptStatus { get; set; }

        /// <summary>
        /// Adds no validation of its own beyond the base CacheMetadata.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            lstArgs.Add(new ScriptArgument("ScriptStatus", typeof(int), context, this.ScriptStatus, false));

            lstArgs.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));
            
            // Uses ExecuteDebug instead of Execute64bit, and the list holds only the two outputs.
            ExecuteDebug(lstArgs);
        }
    }
}
