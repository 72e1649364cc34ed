/*
 * Passes admin credentials, a mailbox email, a folder path and the email of the user whose access
 * is concerned to Execute64bit as one ScriptArgument list, with RunspaceType.rtNone and
 * OutputType.Xml. All five inputs are listed in CacheMetadata for ValidateRequiredString against
 * their _DisplayArg text. Execute clears m_dicRunParameters, then adds each input and registers
 * its _Item object through AddLinkedOjbect under the same name. It returns no permission
 * collection: only OutPut_64, ResultString, Results_x64 and the inherited Result are registered as
 * outputs.
 */
using System.Activities;
using System.Collections.Generic;
using System.Security;
using System.Management.Automation;
using System.Collections;
using System.ComponentModel;
using Microsoft.Win32;
using System.ServiceProcess;
using System.IO.Compression;
using ICSharpCode.SharpZipLib.Zip;
using ExecutionEngineEnums;
using CloudSAAS.Shared.Model;
using ValnoLix;
using System.Xml;

namespace PolicyExecutor
{
    /// <summary>
    /// Sealed activity with no mode argument. Each of its five inputs has the four-member set of
    /// value, _DisplayArg, _Item and _ItemProp.
    /// </summary>
    public sealed class UserPermissionRemoveMailboxFolderPermission : ScriptActivity
    {

        public UserPermissionRemoveMailboxFolderPermission()
            :base()
        {
            // Only the display name is set. Unlike the get-permission activities, no input
            // receives a default literal here.
            DisplayName = ValnoLix.Activity_ResourceText.UserPermissionRemoveMailboxFolderPermission_DisplayName;
        }
         
		#region IP Arguments        
        
		public InArgument<string> SOffice365AdminUsername { get; set; }
        /// <summary>
        /// Used for showing value of DisplayArguments property from Orchestrator, Designer or from where this activity is being hosted
        /// </summary>
        public string SOffice365AdminUsername_DisplayArg { get; set; }
        
        public InArgument<object> SOffice365AdminUsername_Item { get; set; }

        public string SOffice365AdminUsername_ItemProp { get; set; }

        public InArgument<Password> SOffice365AdminPassword { get; set; }
        /// <summary>
        /// Used for showing value of DisplayArguments property from Orchestrator, Designer or from where this activity is being hosted
        /// </summary>
        public string SOffice365AdminPassword_DisplayArg { get; set; }
        
        public InArgument<object> SOffice365AdminPassword_Item { get; set; }

        public string SOffice365AdminPassword_ItemProp { get; set; }

        
        /// <summary>
        /// Checked in CacheMetadata like every other input of this class. The check looks at
        /// EmailOfMailbox_DisplayArg, not at the bound value.
        /// </summary>
        public InArgument<string> EmailOfMailbox { get; set; }
        /// <summary>
        /// Used for showing value of DisplayArguments property from Orchestrator, Designer or from where this activity is being hosted
        /// </summary>
        public string EmailOfMailbox_DisplayArg { get; set; }
        
        public InArgument<object> EmailOfMailbox_Item { get; set; }

        public string EmailOfMailbox_ItemProp { get; set; }

        
        public InArgument<string> FolderPath { get; set; }
        /// <summary>
        /// Used for showing value of DisplayArguments property from Orchestrator, Designer or from where this activity is being hosted
        /// </summary>
        public string FolderPath_DisplayArg { get; set; }
        
        public InArgument<object> FolderPath_Item { get; set; }

        public string FolderPath_ItemProp { get; set; }

        
        /// <summary>
        /// Required in this activity, whereas the folder-permission get activity leaves a property
        /// of the same name unchecked.
        /// </summary>
        public InArgument<string> EmailOfUserWhoNeedsAccess { get; set; }
        /// <summary>
        /// Used for showing value of DisplayArguments property from Orchestrator, Designer or from where this activity is being hosted
        /// </summary>
        public string EmailOfUserWhoNeedsAccess_DisplayArg { get; set; }
        
        public InArgument<object> EmailOfUserWhoNeedsAccess_Item { get; set; }

        public string EmailOfUserWhoNeedsAccess_ItemProp { get; set; }
        #endregion

		#region OP Arguments
        
        /// <summary>
        /// This activity's outputs are three strings and collections plus Result. It has no
        /// Permissions or count output, so none is added in Execute.
        /// </summary>
        public OutArgument<string> OutPut_64 { get; set; }
        public OutArgument<string> ResultString { get; set; }
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }
        #endregion

        /// <summary>
        /// Inherited metadata first, then five ValidateRequiredString calls, one per input, each
        /// given its resource label and _DisplayArg string.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
			ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.UserPermissionRemoveMailboxFolderPermission_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.UserPermissionRemoveMailboxFolderPermission_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.UserPermissionRemoveMailboxFolderPermission_IP_EmailOfMailbox_Label, EmailOfMailbox_DisplayArg);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.UserPermissionRemoveMailboxFolderPermission_IP_FolderPath_Label, FolderPath_DisplayArg);
            // The last check covers EmailOfUserWhoNeedsAccess, making every input of this class
            // subject to display-text validation.
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.UserPermissionRemoveMailboxFolderPermission_IP_EmailOfUserWhoNeedsAccess_Label, EmailOfUserWhoNeedsAccess_DisplayArg);
        }

        /// <summary>
        /// Builds nine entries (five inputs, three outputs, Result) in that order and passes them
        /// to Execute64bit in one call. No OutArgument is set in this method.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> oLstArgs = new List<ScriptArgument>();

            //input arguments
			m_dicRunParameters.Clear();
			// Clearing m_dicRunParameters before this line keeps entries from an earlier Execute
			// on the same activity object out of this run. Each input gives a name, its _ItemProp,
			// type, current value and direction text.
			oLstArgs.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string), SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(), true));
            // Same name key as the argument above. The _Item value is read from the context at
            // this point, not at design time.
            AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));
            // The stored Password is cast to string and decrypted through EncryptUtil.Decrypt.
            // This entry alone passes an extra trailing false.
            oLstArgs.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)SOffice365AdminPassword.Get(context)), SOffice365AdminPassword.Direction.ToString(), true, false));
            AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));

            oLstArgs.Add(new ScriptArgument("EmailOfMailbox", EmailOfMailbox_ItemProp, typeof(string), EmailOfMailbox.Get(context), EmailOfMailbox.Direction.ToString(), true));
            AddLinkedOjbect("EmailOfMailbox", EmailOfMailbox_Item.Get(context));
            // FolderPath is forwarded with its own _ItemProp and linked object, mirroring the
            // mailbox pair above it.
            oLstArgs.Add(new ScriptArgument("FolderPath", FolderPath_ItemProp, typeof(string), FolderPath.Get(context), FolderPath.Direction.ToString(), true));
            AddLinkedOjbect("FolderPath", FolderPath_Item.Get(context));
            oLstArgs.Add(new ScriptArgument("EmailOfUserWhoNeedsAccess", EmailOfUserWhoNeedsAccess_ItemProp, typeof(string), EmailOfUserWhoNeedsAccess.Get(context), EmailOfUserWhoNeedsAccess.Direction.ToString(), true));
            AddLinkedOjbect("EmailOfUserWhoNeedsAccess", EmailOfUserWhoNeedsAccess_Item.Get(context));

            // Output entries carry the context and the OutArgument instead of a value, with false
            // where inputs pass true.
            oLstArgs.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            oLstArgs.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
            oLstArgs.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64, false));
            // Default argument
            oLstArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

			// Must stay after every Add, because oLstArgs is complete only at this point.
			Execute64bit(oLstArgs, RunspaceType.rtNone, OutputType.Xml);
        }

    }
}
