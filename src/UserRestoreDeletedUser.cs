using GVCommon;
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    /// <summary>
    /// This activity Restores a deleted Office 365 user account. 
    /// </summary>
	public sealed class UserRestoreDeletedUser : ScriptActivity
	{
	   /// <summary>
		/// The user principal name (UPN) of a cloud user with permissions to use this cmdlet. The cloud user must have an associated Exchange Online mailbox..
        /// Type: System.String
		/// </summary>
        public InArgument<System.String> SOffice365AdminUsername { get; set; }
        /// <summary>
        /// Checked in CacheMetadata; an empty display text is reported as a missing required value.
        /// </summary>
        public string SOffice365AdminUsername_DisplayArg { get; set; }
        public InArgument<object> SOffice365AdminUsername_Item { get; set; }
        public string SOffice365AdminUsername_ItemProp { get; set; }

        /// <summary>
        /// The password for this user
        /// Type: encrypted System.String
        /// </summary>
        public InArgument<global::PolicyExecutor.Password> SOffice365AdminPassword { get; set; }
        public string SOffice365AdminPassword_DisplayArg { get; set; }
        public InArgument<object> SOffice365AdminPassword_Item { get; set; }
        public string SOffice365AdminPassword_ItemProp { get; set; }

		/// <summary>
		/// The email address of the deleted Office 365 user account that you want to restore.
        /// Type: System.String
		/// </summary>
        public InArgument<System.String> EmailAddress { get; set; }
        public string EmailAddress_DisplayArg { get; set; }
        public InArgument<object> EmailAddress_Item { get; set; }
        public string EmailAddress_ItemProp { get; set; }

		/// <summary>
		/// The email address that you want to assign to the restored user object.
        /// Type: System.String
		/// </summary>
        public InArgument<System.String> NewEmailAddress { get; set; }
        public string NewEmailAddress_DisplayArg { get; set; }
        public InArgument<object> NewEmailAddress_Item { get; set; }
        public string NewEmailAddress_ItemProp { get; set; }

		// generic variables to be used by all scripts
		// if written to will be displayed first at bottome of activity properties panel
        public OutArgument<System.String> OutPut_64 { get; set; }
		/// <summary>
		/// The string result that will be displayed to the user and available from the Results Variable (ResultString)
        /// Type: System.String
		/// </summary>
		public OutArgument<System.String> ResultString { get; set; }
		/// <summary>
		/// This object is useful for viewing information about the script and the outputs that it produces. Based on the following Windows PowerShell cmdlet.
        /// Restore-Mailbox
        ///  
        /// Type: IEnumerable*Object*
		/// </summary>
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

		/// <summary>
		/// No defaults are needed here because every input is validated as required.
		/// </summary>
		public UserRestoreDeletedUser()
		{
			DisplayName = Activity_ResourceText.UserRestoreDeletedUser_DisplayName;
		}
		
		/// <summary>
		/// All four inputs, including NewEmailAddress, are required before the workflow can be
		/// built.
		/// </summary>
		protected override void CacheMetadata (NativeActivityMetadata metadata)
		{
			base.CacheMetadata (metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.UserRestoreDeletedUser_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserRestoreDeletedUser_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserRestoreDeletedUser_IP_EmailAddress_Label, EmailAddress_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserRestoreDeletedUser_IP_NewEmailAddress_Label, NewEmailAddress_DisplayArg);
		}
		
		//Executes the script.
		protected override void Execute (NativeActivityContext context)
		{
            List<ScriptArgument> lScriptArguments = new List<ScriptArgument>();
            // Cleared so linked objects from a previous run of this activity are not passed on
            // again.
            m_dicRunParameters.Clear();

            lScriptArguments.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(System.String), SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(), true));
            AddLinkedOjbect ("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get (context));
            // The stored password is encrypted; it is decrypted only here, when the script
            // argument is built.
            lScriptArguments.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(global::PolicyExecutor.Password), EncryptUtil.Decrypt(SOffice365AdminPassword.Get(context)), SOffice365AdminPassword.Direction.ToString(), true, false));
            AddLinkedOjbect ("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get (context));
            lScriptArguments.Add(new ScriptArgument("EmailAddress", EmailAddress_ItemProp, typeof(System.String), EmailAddress.Get(context), EmailAddress.Direction.ToString(), true));
            AddLinkedOjbect ("EmailAddress", EmailAddress_Item.Get (context));
            lScriptArguments.Add(new ScriptArgument("NewEmailAddress", NewEmailAddress_ItemProp, typeof(System.String), NewEmailAddress.Get(context), NewEmailAddress.Direction.ToString(), true));
            AddLinkedOjbect ("NewEmailAddress", NewEmailAddress_Item.Get (context));
            lScriptArguments.Add(new ScriptArgument("OutPut_64", typeof(System.String), context, OutPut_64));
            lScriptArguments.Add(new ScriptArgument("ResultString", typeof(System.String), context, ResultString));
            lScriptArguments.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64));
            lScriptArguments.Add(new ScriptArgument("Result", typeof(int), context, this.Result));
            
            // Results come back as XML and are mapped to OutPut_64, ResultString, Results_x64 and
            // Result.
            Execute64bit(lScriptArguments, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
    }
}
