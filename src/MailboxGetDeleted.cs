/*
 * Sends the Office 365 admin credentials, a ONEORALLMAILBOX choice and an EmailAddress to a 64-bit
 * script run. It names six outputs, among them a list and an int count of deleted mailboxes. The
 * constructor binds ONEORALLMAILBOX to "One", so the required argument is set from the start.
 * CacheMetadata checks only the two credential display strings. Execute clears m_dicRunParameters,
 * decrypts the password, links each _Item object, lists the outputs and then calls Execute64bit.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GVCommon;

namespace PolicyExecutor
{
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Powershell64")]
    public sealed class MailboxGetDeleted : ScriptActivity
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MailboxGetDeleted()
            : base()
        {
            DisplayName = Activity_ResourceText.MailboxGetDeleted_DisplayName;

			// Binding "One" here keeps the [RequiredArgument] ONEORALLMAILBOX bound on a new
			// activity, and a workflow may replace it.
			ONEORALLMAILBOX = "One";
        }

        #region Properties

		/// <summary>
		/// SOffice365AdminUsername input argument
		/// </summary>
		public InArgument<string> SOffice365AdminUsername { get; set; }
		public string            SOffice365AdminUsername_DisplayArg { get; set; }
		public InArgument<object> SOffice365AdminUsername_Item { get; set; }
		public string             SOffice365AdminUsername_ItemProp { get; set; }

		/// <summary>
		/// SOffice365AdminPassword input argument
		/// </summary>
		public InArgument<Password> SOffice365AdminPassword { get; set; }
		public string            SOffice365AdminPassword_DisplayArg { get; set; }
		public InArgument<object> SOffice365AdminPassword_Item { get; set; }
		public string             SOffice365AdminPassword_ItemProp { get; set; }

		/// <summary>
		/// ONEORALLMAILBOX input argument
		/// </summary>
		[RequiredArgument]
		public InArgument<string> ONEORALLMAILBOX { get; set; }

		/// <summary>
		/// EmailAddress input argument
		/// </summary>
		public InArgument<string> EmailAddress { get; set; }
		/// <summary>
		/// As with the credentials, the _Item object is linked under the name "EmailAddress" and
		/// _ItemProp goes into the ScriptArgument; this _DisplayArg is never read in this class.
		/// </summary>
		public string            EmailAddress_DisplayArg { get; set; }
		public InArgument<object> EmailAddress_Item { get; set; }
		public string             EmailAddress_ItemProp { get; set; }

        /// <summary>
        /// DeletedMailboxes output argument
        /// </summary>
        public OutArgument<IEnumerable<object>> DeletedMailboxes { get; set; }

        /// <summary>
        /// DeletedMailboxesCount output argument
        /// </summary>
        public OutArgument<int> DeletedMailboxesCount { get; set; }

        /// <summary>
        /// ResultString output argument
        /// </summary>
        public OutArgument<string> ResultString { get; set; }

        /// <summary>
        /// OutPut_64 output argument
        /// </summary>
        public OutArgument<string> OutPut_64 { get; set; }

        /// <summary>
        /// Results_x64 output argument
        /// </summary>
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

        #endregion

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, Activity_ResourceText.MailboxGetDeleted_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            // Only the two credential labels are checked here; ONEORALLMAILBOX relies on its
            // [RequiredArgument] attribute instead.
            ValidateRequiredString(metadata, Activity_ResourceText.MailboxGetDeleted_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();
            // Emptied before the AddLinkedOjbect calls, so this run's linked objects do not mix
            // with those of an earlier Execute.
            m_dicRunParameters.Clear();

			// In:
			arguments.Add(new ScriptArgument("SOffice365AdminUsername",
				SOffice365AdminUsername_ItemProp, typeof(String), SOffice365AdminUsername.Get(context),
				SOffice365AdminUsername.Direction.ToString(), true));
        	AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));

			// The Password is decrypted just before it enters the list, while the declared type
			// stays typeof(Password).
			arguments.Add(new ScriptArgument("SOffice365AdminPassword",
				SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt(SOffice365AdminPassword.Get(context)),
				SOffice365AdminPassword.Direction.ToString(), true, false));
        	AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));

			// ONEORALLMAILBOX has no linked item, so it uses the shorter constructor and gets no
			// AddLinkedOjbect call; it is added before EmailAddress, matching the property order.
			arguments.Add(new ScriptArgument("ONEORALLMAILBOX", typeof(String), ONEORALLMAILBOX.Get(context),
				ONEORALLMAILBOX.Direction.ToString(), true));

			arguments.Add(new ScriptArgument("EmailAddress",
				EmailAddress_ItemProp, typeof(String), EmailAddress.Get(context),
				EmailAddress.Direction.ToString(), true));
        	AddLinkedOjbect("EmailAddress", EmailAddress_Item.Get(context));

            // Out:
            arguments.Add(new ScriptArgument("DeletedMailboxes", typeof(IEnumerable<object>), context, DeletedMailboxes));
            // The count is typed int, unlike the string outputs, so typeof(int) here must stay in
            // step with OutArgument<int>.
            arguments.Add(new ScriptArgument("DeletedMailboxesCount", typeof(int), context, DeletedMailboxesCount));
            arguments.Add(new ScriptArgument("OutPut_64", typeof(String), context, OutPut_64));
            arguments.Add(new ScriptArgument("ResultString", typeof(String), context, ResultString));
            arguments.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64));
            // Result is inherited rather than declared in this class, and it is added last, as in
            // the other activities.
            arguments.Add(new ScriptArgument("Result", typeof(int), context, Result));

			// Runs after all ten entries (four inputs, six outputs) are in the list, asking for no
			// runspace type and XML output.
			Execute64bit(arguments, ExecutionEngineEnums.RunspaceType.rtNone, ScriptActivity.OutputType.Xml);

        }
    }
}
