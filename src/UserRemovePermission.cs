using GVCommon;
using System.Activities;
using System.Collections.Generic;

namespace PolicyExecutor
{
    /// <summary>
    /// This activity Removes the permission of a user to access a mailbox.
    /// </summary>
    public sealed class UserRemovePermission : ScriptActivity
    {
        /// <summary>
        /// The email address of a cloud user with permissions to use this cmdlet. The cloud account must have an associated Exchange Online mailbox.
        /// Type: System.String
        /// </summary>
        public InArgument<System.String> SOffice365AdminUsername { get; set; }
        /// <summary>
        /// The _DisplayArg text is what CacheMetadata checks for a required value, so the designer
        /// flags an empty field before the run rather than the script failing.
        /// </summary>
        public string SOffice365AdminUsername_DisplayArg { get; set; }
        /// <summary>
        /// Linked object and property name let the value come from a property of another object;
        /// both go to the script alongside the plain value.
        /// </summary>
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
        /// The type of permission that you want to remove.
        /// Type: System.String
        /// </summary>
        [RequiredArgument]
        public InArgument<System.String> PermissionType { get; set; }

        /// <summary>
        /// The email address of the mailbox that is the target of the permissions command.
        /// Type: System.String
        /// </summary>
        public InArgument<System.String> EmailOfMailbox { get; set; }
        public string EmailOfMailbox_DisplayArg { get; set; }
        public InArgument<object> EmailOfMailbox_Item { get; set; }
        public string EmailOfMailbox_ItemProp { get; set; }

        /// <summary>
        /// The email address of the user who needs permissions to the mailbox
        /// Type: System.String
        /// </summary>
        public InArgument<System.String> EmailOfUserWhoNeedsAccess { get; set; }
        public string EmailOfUserWhoNeedsAccess_DisplayArg { get; set; }
        public InArgument<object> EmailOfUserWhoNeedsAccess_Item { get; set; }
        public string EmailOfUserWhoNeedsAccess_ItemProp { get; set; }

        // generic variables to be used by all scripts
        // if written to will be displayed first at bottome of activity properties panel
        public OutArgument<System.String> OutPut_64 { get; set; }

        /// <summary>
        /// The string result that will be displayed to the user and available from the Results Variable (ResultString)
        /// Type: System.String
        /// </summary>
        public OutArgument<System.String> ResultString { get; set; }

        /// <summary>
        /// This object is useful for viewing information about the script and the outputs that it produces. Attributes of the object are described below.
        /// Based on output of powershell commands:
        /// Remove-MailboxPermission
        ///  
        /// Type: IEnumerable*Dictionary*String*;*Object*
        /// </summary>
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

        /// <summary>
        /// Defaults set here are design-time values and are overwritten by whatever the workflow
        /// author binds.
        /// </summary>
        public UserRemovePermission()
        {
            DisplayName = Activity_ResourceText.UserRemovePermission_DisplayName;
            // FullAccess is the default so the activity can run without the author choosing a
            // permission type.
            PermissionType = "FullAccess";
        }
        
        /// <summary>
        /// Validation runs when the workflow is built, so only the design-time display text can be
        /// checked here, not runtime values.
        /// </summary>
        protected override void CacheMetadata (NativeActivityMetadata metadata)
		{
			base.CacheMetadata (metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.UserRemovePermission_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserRemovePermission_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserRemovePermission_IP_EmailOfMailbox_Label, EmailOfMailbox_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserRemovePermission_IP_EmailOfUserWhoNeedsAccess_Label, EmailOfUserWhoNeedsAccess_DisplayArg);
		}
		
		//Executes the script.
		protected override void Execute (NativeActivityContext context)
		{
            List<ScriptArgument> lScriptArguments = new List<ScriptArgument>();
            // The run parameters are shared by the base class, so they are cleared first to stop
            // values left by an earlier execution reaching this script.
            m_dicRunParameters.Clear();

            lScriptArguments.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(System.String), SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(), true));
            AddLinkedOjbect ("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get (context));
            // The password is decrypted only at the moment it is handed to the script, and the
            // extra false flag marks this argument differently from the plain-text ones.
            lScriptArguments.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(global::PolicyExecutor.Password), EncryptUtil.Decrypt(SOffice365AdminPassword.Get(context)), SOffice365AdminPassword.Direction.ToString(), true, false));
            AddLinkedOjbect ("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get (context));
            // PermissionType has no linked-object form, so it uses the shorter constructor without
            // an item property.
            lScriptArguments.Add(new ScriptArgument("PermissionType", typeof(System.String), PermissionType.Get(context), PermissionType.Direction.ToString(), true));
            lScriptArguments.Add(new ScriptArgument("EmailOfMailbox", EmailOfMailbox_ItemProp, typeof(System.String), EmailOfMailbox.Get(context), EmailOfMailbox.Direction.ToString(), true));
            AddLinkedOjbect ("EmailOfMailbox", EmailOfMailbox_Item.Get (context));
            lScriptArguments.Add(new ScriptArgument("EmailOfUserWhoNeedsAccess", EmailOfUserWhoNeedsAccess_ItemProp, typeof(System.String), EmailOfUserWhoNeedsAccess.Get(context), EmailOfUserWhoNeedsAccess.Direction.ToString(), true));
            AddLinkedOjbect ("EmailOfUserWhoNeedsAccess", EmailOfUserWhoNeedsAccess_Item.Get (context));
            // Output arguments take the context and the OutArgument so the script's results can be
            // written back into the workflow.
            lScriptArguments.Add(new ScriptArgument("OutPut_64", typeof(System.String), context, OutPut_64));
            lScriptArguments.Add(new ScriptArgument("ResultString", typeof(System.String), context, ResultString));
            lScriptArguments.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64));
            // Result carries the script's integer outcome to the activity's own Result.
            lScriptArguments.Add(new ScriptArgument("Result", typeof(int), context, this.Result));
            
            // The script is run in the 64-bit host with no extra runspace, and its output is
            // returned as XML.
            Execute64bit(lScriptArguments, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
    }
}
