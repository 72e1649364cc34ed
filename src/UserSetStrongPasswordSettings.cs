using GVCommon;
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    /// <summary>
    /// This activity Sets the strong password policy settings for Azure Active Directory users
    /// </summary>
	public sealed class UserSetStrongPasswordSettings : ScriptActivity
	{
	    /// <summary>
		/// The email address of a cloud user with permissions to use this cmdlet. The cloud account must have an associated Exchange Online mailbox..
        /// Type: System.String
		/// </summary>
        public InArgument<System.String> SOffice365AdminUsername { get; set; }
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
        /// This single allows you to either set the strong password policy settings on every user, or on just one particular user.
        /// A string value of 'One' means you want to set this on just one user (in which case, you need to specify a value for the EmailAddress variable)
        /// A string value of 'All' means you want to set this on every user (in this case you don't need to specify a value for the EmailAddress variable) 
        /// Just be aware that setting this on every user may take some time to run
        /// Type: System.String
		/// </summary>
		[RequiredArgument]        
        public InArgument<System.String> SingleUserOrAll { get; set; }
		
        /// <summary>
        /// If this is true strong password policy settings will be set.
        /// If this is false strong password policy settings will be removed
        /// Type: System.Boolean
		/// </summary>
        public InArgument<System.Boolean> StrongPasswordTrueorFalse { get; set; }
        
        /// <summary>
		/// The email address of the Azure Active Directory user whose Strong Password Policies you want to Set
        /// Type: System.String
		/// </summary>
        public InArgument<System.String> SEmailAddress { get; set; }
        public string SEmailAddress_DisplayArg { get; set; }
        public InArgument<object> SEmailAddress_Item { get; set; }
        public string SEmailAddress_ItemProp { get; set; }

		// generic variables to be used by all scripts
		// if written to will be displayed first at bottome of activity properties panel
        public OutArgument<System.String> OutPut_64 { get; set; }
		/// <summary>
		/// The string result that will be displayed to the user and available from the Results Variable (ResultString)
        /// Type: System.String
		/// </summary>
		public OutArgument<System.String> ResultString { get; set; }
		/// <summary>
		/// This object is useful for viewing information about the script and the outputs that it produces. Based on the Windows PowerShell cmdlets below
        /// Set-MsolUser
        ///  
        /// Type: IEnumerable*Dictionary*String*;*Object*
		/// </summary>
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

		public UserSetStrongPasswordSettings()
		{
			DisplayName = Activity_ResourceText.UserSetStrongPasswordSettings_DisplayName;
			// "One" is the default scope, which means the author also has to supply an email
			// address.
			SingleUserOrAll = "One";
            // True is the default, so the activity sets the strong-password rule unless the author
            // turns it off.
            StrongPasswordTrueorFalse = true;
		}
		
		/// <summary>
		/// SEmailAddress is not validated here, because it is needed only when SingleUserOrAll is
		/// "One".
		/// </summary>
		protected override void CacheMetadata (NativeActivityMetadata metadata)
		{
			base.CacheMetadata (metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.UserSetStrongPasswordSettings_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserSetStrongPasswordSettings_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);			
		}
		
		//Executes the script.
		protected override void Execute (NativeActivityContext context)
		{
            List<ScriptArgument> lScriptArguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();

            lScriptArguments.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(System.String), SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(), true));
            AddLinkedOjbect ("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get (context));
            lScriptArguments.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(global::PolicyExecutor.Password), EncryptUtil.Decrypt(SOffice365AdminPassword.Get(context)), SOffice365AdminPassword.Direction.ToString(), true, false));
            AddLinkedOjbect ("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get (context));
            lScriptArguments.Add(new ScriptArgument("SingleUserOrAll", typeof(System.String), SingleUserOrAll.Get(context), SingleUserOrAll.Direction.ToString(), true));
            // The script receives this value as "StrongPasswordTrueFalse", not as the property
            // name, so the script's parameter must keep that spelling.
            lScriptArguments.Add(new ScriptArgument("StrongPasswordTrueFalse", typeof(System.String), StrongPasswordTrueorFalse.Get(context), StrongPasswordTrueorFalse.Direction.ToString(), true));
            lScriptArguments.Add(new ScriptArgument("SEmailAddress", SEmailAddress_ItemProp, typeof(System.String), SEmailAddress.Get(context), SEmailAddress.Direction.ToString(), true));
            AddLinkedOjbect ("SEmailAddress", SEmailAddress_Item.Get (context));
            lScriptArguments.Add(new ScriptArgument("OutPut_64", typeof(System.String), context, OutPut_64));
            lScriptArguments.Add(new ScriptArgument("ResultString", typeof(System.String), context, ResultString));
            lScriptArguments.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64));
            lScriptArguments.Add(new ScriptArgument("Result", typeof(int), context, this.Result));
            
            // With "All" the script may touch every user and take a long time; the call waits
            // until it returns.
            Execute64bit(lScriptArguments, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
    }
}
