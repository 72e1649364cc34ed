using System;
using System.Collections.Generic;
using System.Activities;
using System.ServiceProcess;
using System.Security.Principal;

namespace PolicyExecutor
{
    /// <summary>
    /// Workflow activity that deletes a classic event log. Its only output is a result code.
    /// </summary>
    public sealed class RemoveEventLog : ScriptActivity
    {
        /// <summary>
        /// [Optional] Specifies the computer on which you want to remove an event log. The value of this parameter can be either a Fully Qualified Domain Name (FQDN) or an IP address. If you do not specify a value for the ComputerName parameter, the local computer is used by default.
        /// </summary>
        public InArgument<string> Computer { get; set; }
        public string Computer_DisplayArg { get; set; }
        public InArgument<object> Computer_Item { get; set; }
        public string Computer_ItemProp { get; set; }

        /// <summary>
        /// [Mandatory] Specifies the name of the log file for classic event log files. If a file with this name is not registered to receive events, an error is returned.
        /// </summary>
        public InArgument<string> LogName { get; set; }
        public string LogName_DisplayArg { get; set; }
        public InArgument<object> LogName_Item { get; set; }
        public string LogName_ItemProp { get; set; }

        public RemoveEventLog()
        {
            this.DisplayName = ValnoLix.Activity_ResourceText.RemoveEventLog_DisplayName;
        }

        /// <summary>
        /// Both fields are checked when the workflow is built. The log must already be registered,
        /// or the script returns an error.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            if (!string.IsNullOrEmpty(Computer_DisplayArg))
                ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.RemoveEventLog_IP_Computer_Label, Computer_DisplayArg);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.RemoveEventLog_IP_LogName_Label, LogName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstArgs = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            lstArgs.Add(new ScriptArgument("Computer", Computer_ItemProp, typeof(System.String), Computer.Get(context), Computer.Direction.ToString(), true));
            AddLinkedOjbect("Computer", Computer_Item.Get(context));
            lstArgs.Add(new ScriptArgument("LogName", LogName_ItemProp, typeof(System.String), LogName.Get(context), LogName.Direction.ToString(), true));
            AddLinkedOjbect("LogName", LogName_Item.Get(context));
            // No events are returned. Success or failure shows only in Result.
            lstArgs.Add(new ScriptArgument("Result", typeof(System.Int32), context, Result, false));
            ExecuteDebug(lstArgs);
        }
    }
}
