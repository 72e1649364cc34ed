/*
 * Defines a workflow activity that takes no inputs and exposes six output arguments for Exchange
 * organization, server, mailbox and result data. Execute wraps each output, plus the inherited
 * Result, in a ScriptArgument bound to the activity context. The three object outputs also get a
 * ResultsFormatterDic with a field list. The whole list is then handed to Execute64bit with no
 * runspace type and XML output.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class CollectExchangeMailboxes : ScriptActivity
    {
	    public CollectExchangeMailboxes()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.CollectExchangeMailboxes_DisplayName;	// From Default Attribute Properties
        }

        // Output arguments are below
    
        public OutArgument<object> Organization { get; set; }

        public OutArgument<object> ServerDetails { get; set; }

        public OutArgument<IEnumerable<object>> Mailboxes { get; set; }

		public OutArgument<string> OutPut_64 { get; set; }

		public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

        public OutArgument<string> ResultString { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
       } // CacheMetadata 

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> scriptArguments = new List<ScriptArgument>();

            // Cleared on every run so that entries left in this inherited dictionary by an earlier
            // execution of the same activity instance are not carried into this one.
            m_dicRunParameters.Clear();

            // Store arguments to be used in scripting. Note: pass context, not context.DataContext
            scriptArguments.Add(new ScriptArgument("Organization", typeof(object), context, Organization, false,
                new ResultsFormatterDic(new string[] { "Name", "Guid" }, "Organization")));

            scriptArguments.Add(new ScriptArgument("ServerDetails", typeof(object), context, ServerDetails, false,
                new ResultsFormatterDic(new string[] { "OrganizationGuid", "MailboxRole", "ClientAccessRole", "HubTransportRole", "EdgeTransportRole", "UnifiedMessagingRole" }, "ServerDetails")));

            // Unlike Organization and ServerDetails, this output is a sequence; its formatter gets
            // twelve field names and the label Mailbox.
            scriptArguments.Add(new ScriptArgument("Mailboxes", typeof(IEnumerable<object>), context, Mailboxes, false,
                new ResultsFormatterDic(new string[] { "Name", "OrganizationGuid", "Guid", "MailboxGuid", "EmailAddress", "MailboxSize", "ExchangeVersion", "MailboxEntries", "DisconnectedDate", "IsQuarantined", "DeletedItemCount", "StorageLimitStatus" }, "Mailbox")));

            // This argument and the next three, including the inherited Result, are registered
            // without a formatter.
            scriptArguments.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));

            scriptArguments.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));

			scriptArguments.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64, false));

			scriptArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

			Execute64bit(scriptArguments, ExecutionEngineEnums.RunspaceType.rtNone, ScriptActivity.OutputType.Xml);
		}
    }
}
