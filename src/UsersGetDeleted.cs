using GVCommon;
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    /// <summary>
    /// The UsersGetDeleted activity is to get the details of an office365 User who has been deleted, including the DisplayName, Object and Deleted Date  
    /// </summary>
	public sealed class UsersGetDeleted : ScriptActivity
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
        /// The one or all variable is to specify whether you wish to get just one deleted Office365 user, or all deleted Office365 users
        /// Type: System.String
        /// </summary>
        [RequiredArgument]
        public InArgument<System.String> ONEORALLDELETEDUSERS { get; set; }

        /// <summary>
        /// The email address of the user you wish to get details 
        /// Type: System.String
        /// </summary>
        public InArgument<System.String> EmailAddress { get; set; }
        public string EmailAddress_DisplayArg { get; set; }
        public InArgument<object> EmailAddress_Item { get; set; }
        public string EmailAddress_ItemProp { get; set; }

        /// <summary>
        /// DeletedUsers will have the details of the user, including the DisplayName, Object, and DeletedDate 
        /// Type: System.Collections.Generic.IEnumerable*System.Object
        /// </summary>
        public OutArgument<IEnumerable<object>> DeletedUsers { get; set; }
        
        /// <summary>
        /// DeletedUsersCount will have the number of deleted users
        /// Type: System.Int32   
        /// </summary>
        public OutArgument<int> DeletedUsersCount { get; set; }
        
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
        /// Get-MsolUser -ReturnDeletedUsers 
        ///  
        /// Type: IEnumerable*;*Dictionary*String*;*Object*
        /// </summary>
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

        public UsersGetDeleted()
        {
            DisplayName = Activity_ResourceText.UsersGetDeleted_DisplayName;
            // "One" is the default, so an email address becomes required unless the author picks
            // all users.
            ONEORALLDELETEDUSERS = "One";
        }
		
		protected override void CacheMetadata (NativeActivityMetadata metadata)
		{
			base.CacheMetadata (metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.UsersGetDeleted_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UsersGetDeleted_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
            // This compares the text of the bound expression, not a runtime value, so a variable
            // bound to the argument never matches "One" and the email check is skipped.
            if (ONEORALLDELETEDUSERS != null && ONEORALLDELETEDUSERS.Expression.ToString() == "One")
            {
                ValidateRequiredString(metadata, Activity_ResourceText.UsersGetDeleted_IP_EmailAddress_Label, EmailAddress_DisplayArg);
            }	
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
            lScriptArguments.Add(new ScriptArgument("ONEORALLDELETEDUSERS", typeof(System.String), ONEORALLDELETEDUSERS.Get(context), ONEORALLDELETEDUSERS.Direction.ToString(), true));
            lScriptArguments.Add(new ScriptArgument("EmailAddress", EmailAddress_ItemProp, typeof(System.String), EmailAddress.Get(context), EmailAddress.Direction.ToString(), true));
            AddLinkedOjbect ("EmailAddress", EmailAddress_Item.Get (context));
            // DeletedUsers and DeletedUsersCount are filled by the script on top of the shared
            // outputs.
            lScriptArguments.Add(new ScriptArgument("DeletedUsers", typeof(IEnumerable<object>), context, DeletedUsers));
            lScriptArguments.Add(new ScriptArgument("DeletedUsersCount", typeof(int), context, DeletedUsersCount));
            lScriptArguments.Add(new ScriptArgument("OutPut_64", typeof(System.String), context, OutPut_64));
            lScriptArguments.Add(new ScriptArgument("ResultString", typeof(System.String), context, ResultString));
            lScriptArguments.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64));
            lScriptArguments.Add(new ScriptArgument("Result", typeof(int), context, this.Result));
            
            // The same 64-bit, XML-output run is used as in the other activities in this set.
            Execute64bit(lScriptArguments, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
    }
}
