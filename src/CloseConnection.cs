/*
 * Workflow activity that reads no inputs and hands a two-entry argument list, the SSHOutput text
 * and the inherited Result code, to the inherited ExecuteDebug each time the workflow runs it.
 */
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using GVCommon;
using log4net;

namespace PolicyExecutor
{
    public sealed class CloseConnection : ScriptActivity
    {
        public OutArgument<string> SSHOutput { get; set; }

        public CloseConnection()
        {
            DisplayName = GVCommon.Activity_ResourceText.CloseConnection_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
        }

        protected override void Execute(NativeActivityContext context)
        {
            // List of all activity's parameters/variables which should be handled for Debug Execute
            var scriptArguments = new List<ScriptArgument>();

            // Cleared before any entry is built, so this run starts from an empty parameter
            // dictionary.
            m_dicRunParameters.Clear();

            scriptArguments.Add(new ScriptArgument("SSHOutput", typeof(string), context, SSHOutput, false));
            scriptArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            // Execute method
            ExecuteDebug(scriptArguments);
        }
    }
}
