/*
 * Hands the Office 365 admin credentials and one EmailAddress to a 64-bit script run, and names
 * OutPut_64, ResultString, Results_x64 and the inherited int Result as outputs. CacheMetadata
 * checks the display strings of all three linked inputs. Execute clears m_dicRunParameters and
 * builds the argument list with inputs first and outputs after, decrypting the password from its
 * Password value. It links each input's _Item object and only then calls Execute64bit.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GVCommon;

namespace PolicyExecutor
{
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Powershell64")]
    public sealed class MailboxDelete : ScriptActivity
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MailboxDelete()
            : base()
        {
            DisplayName = Activity_ResourceText.MailboxDelete_DisplayName;
        }

        #region Properties

		/// <summary>
		/// SOffice365AdminUsername input argument
		/// </summary>
		public InArgument<string> SOffice365AdminUsername { get; set; }
		/// <summary>
		/// Only CacheMetadata reads this display string; the matching _Item and _ItemProp feed
		/// AddLinkedOjbect and the ScriptArgument built in Execute.
		/// </summary>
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
		/// EmailAddress input argument
		/// </summary>
		public InArgument<string> EmailAddress { get; set; }
		public string            EmailAddress_DisplayArg { get; set; }
		public InArgument<object> EmailAddress_Item { get; set; }
		public string             EmailAddress_ItemProp { get; set; }

        /// <summary>
        /// OutPut_64 output argument
        /// </summary>
        public OutArgument<string> OutPut_64 { get; set; }

        /// <summary>
        /// ResultString output argument
        /// </summary>
        public OutArgument<string> ResultString { get; set; }

        /// <summary>
        /// Results_x64 output argument
        /// </summary>
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

        #endregion

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, Activity_ResourceText.MailboxDelete_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.MailboxDelete_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
            // EmailAddress is checked here alongside the credentials, so all three linked inputs
            // go through ValidateRequiredString.
            ValidateRequiredString(metadata, Activity_ResourceText.MailboxDelete_IP_EmailAddress_Label, EmailAddress_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();
            // Reset before the AddLinkedOjbect calls below, so a second run on the same instance
            // starts from an empty dictionary.
            m_dicRunParameters.Clear();

			// In:
			arguments.Add(new ScriptArgument("SOffice365AdminUsername",
				SOffice365AdminUsername_ItemProp, typeof(String), SOffice365AdminUsername.Get(context),
				SOffice365AdminUsername.Direction.ToString(), true));
        	AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));

			// The Password value is decrypted here, just before it is placed in the list under
			// typeof(Password).
			arguments.Add(new ScriptArgument("SOffice365AdminPassword",
				SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt(SOffice365AdminPassword.Get(context)),
				SOffice365AdminPassword.Direction.ToString(), true, false));
        	AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));

			// The string "EmailAddress" is the key for both the ScriptArgument and its linked
			// object, so keep the two in step if either is renamed.
			arguments.Add(new ScriptArgument("EmailAddress",
				EmailAddress_ItemProp, typeof(String), EmailAddress.Get(context),
				EmailAddress.Direction.ToString(), true));
        	AddLinkedOjbect("EmailAddress", EmailAddress_Item.Get(context));

            // Out:
            arguments.Add(new ScriptArgument("OutPut_64", typeof(String), context, OutPut_64));
            arguments.Add(new ScriptArgument("ResultString", typeof(String), context, ResultString));
            // Each output is passed with the context and the OutArgument itself rather than a
            // value, and its declared type matches the property's type.
            arguments.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64));
            arguments.Add(new ScriptArgument("Result", typeof(int), context, Result));

			// Uses the same engine options as the other mailbox activities: no runspace type and
			// XML output.
			Execute64bit(arguments, ExecutionEngineEnums.RunspaceType.rtNone, ScriptActivity.OutputType.Xml);

        }
    }
}
