/*
 * Sends the Office 365 admin credentials and an EmailAddress to a 64-bit script run and names
 * thirty-two outputs. Most are string fields describing one mailbox's statistics, plus
 * ResultString, OutPut_64, Results_x64 and the inherited int Result. CacheMetadata checks only the
 * two credential display strings. Execute clears m_dicRunParameters and adds the three inputs with
 * their linked _Item objects, decrypting the Password on the way. It then lists every output with
 * the context and its OutArgument and calls Execute64bit once.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using GVCommon;

namespace PolicyExecutor
{
    /// <summary>
    /// Silences the code-analysis spelling rule CA1704 for the token Powershell64; it has no
    /// run-time effect.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Powershell64")]
    public sealed class MailboxGetStatistics : ScriptActivity
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public MailboxGetStatistics()
            : base()
        {
            // The label is read from the resource table in the constructor, so each new instance
            // starts with this DisplayName.
            DisplayName = Activity_ResourceText.MailboxGetStatistics_DisplayName;
        }

        #region Properties

		/// <summary>
		/// SOffice365AdminUsername input argument
		/// </summary>
		public InArgument<string> SOffice365AdminUsername { get; set; }
		/// <summary>
		/// This display string is read only in CacheMetadata. The _Item value is linked under
		/// "SOffice365AdminUsername" in Execute, and _ItemProp is the second ScriptArgument
		/// parameter.
		/// </summary>
		public string            SOffice365AdminUsername_DisplayArg { get; set; }
		public InArgument<object> SOffice365AdminUsername_Item { get; set; }
		public string             SOffice365AdminUsername_ItemProp { get; set; }

		/// <summary>
		/// SOffice365AdminPassword input argument
		/// </summary>
		public InArgument<Password> SOffice365AdminPassword { get; set; }
		/// <summary>
		/// The password uses the same trio, but its value property is typed Password rather than
		/// string and is decrypted in Execute.
		/// </summary>
		public string            SOffice365AdminPassword_DisplayArg { get; set; }
		public InArgument<object> SOffice365AdminPassword_Item { get; set; }
		public string             SOffice365AdminPassword_ItemProp { get; set; }

		/// <summary>
		/// EmailAddress input argument
		/// </summary>
		public InArgument<string> EmailAddress { get; set; }
		/// <summary>
		/// EmailAddress_DisplayArg is not read anywhere in this class; CacheMetadata checks only
		/// the two credentials.
		/// </summary>
		public string            EmailAddress_DisplayArg { get; set; }
		public InArgument<object> EmailAddress_Item { get; set; }
		public string             EmailAddress_ItemProp { get; set; }

        /// <summary>
        /// RunspaceId output argument
        /// </summary>
        public OutArgument<string> RunspaceId { get; set; }

        /// <summary>
        /// AssociatedItemCount output argument
        /// </summary>
        public OutArgument<string> AssociatedItemCount { get; set; }

        /// <summary>
        /// DeletedItemCount output argument
        /// </summary>
        public OutArgument<string> DeletedItemCount { get; set; }

        /// <summary>
        /// DisconnectDate output argument
        /// </summary>
        public OutArgument<string> DisconnectDate { get; set; }

        /// <summary>
        /// DisconnectReason output argument
        /// </summary>
        public OutArgument<string> DisconnectReason { get; set; }

        /// <summary>
        /// MailboxDisplayName output argument
        /// </summary>
        public OutArgument<string> MailboxDisplayName { get; set; }

        /// <summary>
        /// ItemCount output argument
        /// </summary>
        public OutArgument<string> ItemCount { get; set; }

        /// <summary>
        /// LastLoggedOnUserAccount output argument
        /// </summary>
        public OutArgument<string> LastLoggedOnUserAccount { get; set; }

        /// <summary>
        /// LastLogoffTime output argument
        /// </summary>
        public OutArgument<string> LastLogoffTime { get; set; }

        /// <summary>
        /// LastLogonTime output argument
        /// </summary>
        public OutArgument<string> LastLogonTime { get; set; }

        /// <summary>
        /// LegacyDN output argument
        /// </summary>
        public OutArgument<string> LegacyDN { get; set; }

        /// <summary>
        /// MailboxGuid output argument
        /// </summary>
        public OutArgument<string> MailboxGuid { get; set; }

        /// <summary>
        /// ObjectClass output argument
        /// </summary>
        public OutArgument<string> ObjectClass { get; set; }

        /// <summary>
        /// StorageLimitStatus output argument
        /// </summary>
        public OutArgument<string> StorageLimitStatus { get; set; }

        /// <summary>
        /// TotalDeletedItemSize output argument
        /// </summary>
        public OutArgument<string> TotalDeletedItemSize { get; set; }

        /// <summary>
        /// TotalItemSize output argument
        /// </summary>
        public OutArgument<string> TotalItemSize { get; set; }

        /// <summary>
        /// MailboxTableIdentifier output argument
        /// </summary>
        public OutArgument<string> MailboxTableIdentifier { get; set; }

        /// <summary>
        /// Database output argument
        /// </summary>
        public OutArgument<string> Database { get; set; }

        /// <summary>
        /// ServerName output argument
        /// </summary>
        public OutArgument<string> ServerName { get; set; }

        /// <summary>
        /// DatabaseName output argument
        /// </summary>
        public OutArgument<string> DatabaseName { get; set; }

        /// <summary>
        /// MoveHistory output argument
        /// </summary>
        public OutArgument<string> MoveHistory { get; set; }

        /// <summary>
        /// IsQuarantined output argument
        /// </summary>
        public OutArgument<string> IsQuarantined { get; set; }

        /// <summary>
        /// IsArchiveMailbox output argument
        /// </summary>
        public OutArgument<string> IsArchiveMailbox { get; set; }

        /// <summary>
        /// IsMoveDestination output argument
        /// </summary>
        public OutArgument<string> IsMoveDestination { get; set; }

        /// <summary>
        /// Identity output argument
        /// </summary>
        public OutArgument<string> Identity { get; set; }

        /// <summary>
        /// MapiIdentity output argument
        /// </summary>
        public OutArgument<string> MapiIdentity { get; set; }

        /// <summary>
        /// OriginatingServer output argument
        /// </summary>
        public OutArgument<string> OriginatingServer { get; set; }

        /// <summary>
        /// IsValid output argument
        /// </summary>
        public OutArgument<string> IsValid { get; set; }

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
            // Calling the base first keeps the base class's own metadata work; the
            // ValidateRequiredString calls only add to it.
            base.CacheMetadata(metadata);

            // Each call pairs a resource label with the _DisplayArg of the same input.
            ValidateRequiredString(metadata, Activity_ResourceText.MailboxGetStatistics_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.MailboxGetStatistics_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
        }

        /// <summary>
        /// Builds the list in a fixed order, inputs first and outputs after, and sends it in a
        /// single Execute64bit call; nothing in this class reads the outputs back.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();
            // Cleared before AddLinkedOjbect runs below, so linked objects from an earlier Execute
            // on this instance do not carry over.
            m_dicRunParameters.Clear();

			// In:
			arguments.Add(new ScriptArgument("SOffice365AdminUsername",
				SOffice365AdminUsername_ItemProp, typeof(String), SOffice365AdminUsername.Get(context),
				SOffice365AdminUsername.Direction.ToString(), true));
        	AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));

			// EncryptUtil.Decrypt is applied to the stored Password before it goes into the list.
			// The declared type stays typeof(Password), and only this entry passes the trailing
			// false.
			arguments.Add(new ScriptArgument("SOffice365AdminPassword",
				SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt(SOffice365AdminPassword.Get(context)),
				SOffice365AdminPassword.Direction.ToString(), true, false));
        	AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));

			// Each of the three inputs uses the long constructor with _ItemProp, followed by
			// AddLinkedOjbect under the identical name string.
			arguments.Add(new ScriptArgument("EmailAddress",
				EmailAddress_ItemProp, typeof(String), EmailAddress.Get(context),
				EmailAddress.Direction.ToString(), true));
        	AddLinkedOjbect("EmailAddress", EmailAddress_Item.Get(context));

            // Out:
            arguments.Add(new ScriptArgument("RunspaceId", typeof(String), context, RunspaceId));
            arguments.Add(new ScriptArgument("AssociatedItemCount", typeof(String), context, AssociatedItemCount));
            arguments.Add(new ScriptArgument("DeletedItemCount", typeof(String), context, DeletedItemCount));
            arguments.Add(new ScriptArgument("DisconnectDate", typeof(String), context, DisconnectDate));
            arguments.Add(new ScriptArgument("DisconnectReason", typeof(String), context, DisconnectReason));
            // The key here is "MailboxDisplayName", distinct from the activity's own DisplayName
            // property set in the constructor.
            arguments.Add(new ScriptArgument("MailboxDisplayName", typeof(String), context, MailboxDisplayName));
            arguments.Add(new ScriptArgument("ItemCount", typeof(String), context, ItemCount));
            arguments.Add(new ScriptArgument("LastLoggedOnUserAccount", typeof(String), context, LastLoggedOnUserAccount));
            arguments.Add(new ScriptArgument("LastLogoffTime", typeof(String), context, LastLogoffTime));
            arguments.Add(new ScriptArgument("LastLogonTime", typeof(String), context, LastLogonTime));
            arguments.Add(new ScriptArgument("LegacyDN", typeof(String), context, LegacyDN));
            // MailboxGuid and LegacyDN are plain string outputs like the rest; no parsing happens
            // in this class.
            arguments.Add(new ScriptArgument("MailboxGuid", typeof(String), context, MailboxGuid));
            arguments.Add(new ScriptArgument("ObjectClass", typeof(String), context, ObjectClass));
            arguments.Add(new ScriptArgument("StorageLimitStatus", typeof(String), context, StorageLimitStatus));
            arguments.Add(new ScriptArgument("TotalDeletedItemSize", typeof(String), context, TotalDeletedItemSize));
            arguments.Add(new ScriptArgument("TotalItemSize", typeof(String), context, TotalItemSize));
            arguments.Add(new ScriptArgument("MailboxTableIdentifier", typeof(String), context, MailboxTableIdentifier));
            // Database, ServerName and DatabaseName are three separate string outputs, and each
            // entry's name string equals its property name, as everywhere in this list.
            arguments.Add(new ScriptArgument("Database", typeof(String), context, Database));
            arguments.Add(new ScriptArgument("ServerName", typeof(String), context, ServerName));
            arguments.Add(new ScriptArgument("DatabaseName", typeof(String), context, DatabaseName));
            arguments.Add(new ScriptArgument("MoveHistory", typeof(String), context, MoveHistory));
            arguments.Add(new ScriptArgument("IsQuarantined", typeof(String), context, IsQuarantined));
            arguments.Add(new ScriptArgument("IsArchiveMailbox", typeof(String), context, IsArchiveMailbox));
            arguments.Add(new ScriptArgument("IsMoveDestination", typeof(String), context, IsMoveDestination));
            // Identity and MapiIdentity are two separate string outputs, each under its own key.
            arguments.Add(new ScriptArgument("Identity", typeof(String), context, Identity));
            arguments.Add(new ScriptArgument("MapiIdentity", typeof(String), context, MapiIdentity));
            arguments.Add(new ScriptArgument("OriginatingServer", typeof(String), context, OriginatingServer));
            arguments.Add(new ScriptArgument("IsValid", typeof(String), context, IsValid));
            // The four trailing outputs follow the other mailbox activities: OutPut_64,
            // ResultString and Results_x64 are declared here, and Result is inherited.
            arguments.Add(new ScriptArgument("OutPut_64", typeof(String), context, OutPut_64));
            arguments.Add(new ScriptArgument("ResultString", typeof(String), context, ResultString));
            // Results_x64 is the only output declared in this class that is typed as a collection,
            // IEnumerable<object>; every other declared output is a string.
            arguments.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64));
            // Result is typed int and is added last, after all thirty-one outputs declared in this
            // class.
            arguments.Add(new ScriptArgument("Result", typeof(int), context, Result));

			// Called once after all thirty-five entries (three inputs, thirty-two outputs) are in
			// the list, with no runspace type and XML output.
			Execute64bit(arguments, ExecutionEngineEnums.RunspaceType.rtNone, ScriptActivity.OutputType.Xml);

        }
    }
}
