/*
 * Workflow activity with no inputs that asks ExecuteDebug to fill seven connection-detail outputs
 * and an int Result. All seven details are declared as strings, including buffer sizes and
 * timeouts, so a caller gets text and must convert it to use it as a number.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Activities;
using System.Activities.Statements;
using System.ComponentModel;
using GVCommon;
using CloudSAAS.Shared.Model;

namespace PolicyExecutor
{

    #region Get Connection Details
    public sealed class TelnetGetConnectionDetails : ScriptActivity
    {
        /// <summary>
        /// These seven output names match those that TelnetOpenSession registers.
        /// </summary>
        public OutArgument<String> TelnetConnectionClient { get; set; }
        public OutArgument<String> IsConnected { get; set; }
        public OutArgument<String> IsConnectionAvailable { get; set; }
        public OutArgument<String> ReceiveBufferSize { get; set; }
        public OutArgument<String> SendBufferSize { get; set; }
        public OutArgument<String> ReceiveTimeout { get; set; }
        public OutArgument<String> SendTimeout { get; set; }

        public TelnetGetConnectionDetails()
        {
            DisplayName = Activity_ResourceText.TelnetGetConnectionDetails_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> scriptParams = new List<ScriptArgument>();
            // Cleared at the start of every run, because one activity object can serve many
            // workflow runs.
            m_dicRunParameters.Clear();
            scriptParams.Add(new ScriptArgument("TelnetConnectionClient", typeof(String), context, TelnetConnectionClient));
            scriptParams.Add(new ScriptArgument("IsConnected", typeof(String), context, IsConnected));
            scriptParams.Add(new ScriptArgument("IsConnectionAvailable", typeof(String), context, IsConnectionAvailable));
            scriptParams.Add(new ScriptArgument("ReceiveBufferSize", typeof(String), context, ReceiveBufferSize));
            scriptParams.Add(new ScriptArgument("SendBufferSize", typeof(String), context, SendBufferSize));
            scriptParams.Add(new ScriptArgument("ReceiveTimeout", typeof(String), context, ReceiveTimeout));
            scriptParams.Add(new ScriptArgument("SendTimeout", typeof(String), context, SendTimeout));
            // Result is an inherited argument and is declared as int, unlike the string outputs
            // above.
            scriptParams.Add(new ScriptArgument("Result", typeof(int), context, this.Result));

            ExecuteDebug(scriptParams);
        }

    }
    #endregion
}
