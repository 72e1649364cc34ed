/*
 * Sends the admin credentials, the mode string SHOWPERMISSIONFORASPECIFICUSERORALL, a mailbox
 * email and an optional user email to Execute64bit as one ScriptArgument list, using
 * RunspaceType.rtNone and OutputType.Xml. CacheMetadata applies ValidateRequiredString to the
 * username, password and mailbox display strings only. Execute empties m_dicRunParameters, then
 * adds each input followed by its linked _Item object. It then adds the five output slots and the
 * inherited Result.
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
    /// Sealed activity. Its inputs mostly come in four-member sets (value, _DisplayArg, _Item,
    /// _ItemProp); only the mode argument stands alone.
    /// </summary>
    public sealed class UserPermissionGetMailboxRecipientPermission : ScriptActivity
    {

        public UserPermissionGetMailboxRecipientPermission()
            :base()
        {
            DisplayName = ValnoLix.Activity_ResourceText.UserPermissionGetMailboxRecipientPermission_DisplayName;
            // The implicit string-to-InArgument conversion makes "All" the default mode, so the
            // RequiredArgument on this property is met as soon as the activity is created.
            SHOWPERMISSIONFORASPECIFICUSERORALL = "All";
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
        /// Enforced by the workflow runtime rather than by ValidateRequiredString. It is not read
        /// through an _ItemProp and gets no AddLinkedOjbect call.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> SHOWPERMISSIONFORASPECIFICUSERORALL { get; set; }
        
        public InArgument<string> EmailOfMailbox { get; set; }
        /// <summary>
        /// Used for showing value of DisplayArguments property from Orchestrator, Designer or from where this activity is being hosted
        /// </summary>
        public string EmailOfMailbox_DisplayArg { get; set; }
        
        public InArgument<object> EmailOfMailbox_Item { get; set; }

        public string EmailOfMailbox_ItemProp { get; set; }

        
        /// <summary>
        /// Optional in this activity: CacheMetadata does not run ValidateRequiredString on it, so
        /// only its value and linked object are forwarded.
        /// </summary>
        public InArgument<string> EmailOfUserWhoHasAccess { get; set; }
        /// <summary>
        /// Used for showing value of DisplayArguments property from Orchestrator, Designer or from where this activity is being hosted
        /// </summary>
        public string EmailOfUserWhoHasAccess_DisplayArg { get; set; }
        
        public InArgument<object> EmailOfUserWhoHasAccess_Item { get; set; }

        public string EmailOfUserWhoHasAccess_ItemProp { get; set; }
        #endregion

		#region OP Arguments
        
        public OutArgument<IEnumerable<object>> Permissions { get; set; }
        /// <summary>
        /// Named PermissionsEntryCount, and Execute uses the same spelling as its key. Renaming the
        /// property means changing that string too.
        /// </summary>
        public OutArgument<int> PermissionsEntryCount { get; set; }
        public OutArgument<string> OutPut_64 { get; set; }
        public OutArgument<string> ResultString { get; set; }
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }
        #endregion

        /// <summary>
        /// The base step runs before the three ValidateRequiredString calls, each of which pairs a
        /// resource label with the matching _DisplayArg string.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
			// Validation works on display text only. EmailOfUserWhoHasAccess and the mode argument
			// are absent from this list.
			ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.UserPermissionGetMailboxRecipientPermission_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.UserPermissionGetMailboxRecipientPermission_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.UserPermissionGetMailboxRecipientPermission_IP_EmailOfMailbox_Label, EmailOfMailbox_DisplayArg);
        }

        /// <summary>
        /// Fills the list in a fixed order: five inputs, then five outputs, then Result, eleven
        /// entries in all. It ends with one Execute64bit call and assigns no output in this method.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> oLstArgs = new List<ScriptArgument>();

            //input arguments
			m_dicRunParameters.Clear();
			// Runs after the Clear above, so the linked objects registered below are the only ones
			// added by this run's own code.
			oLstArgs.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string), SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(), true));
            AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));
            // The Password value is cast to string and passed through EncryptUtil.Decrypt before
            // the entry is built. The extra trailing false is specific to this entry.
            oLstArgs.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)SOffice365AdminPassword.Get(context)), SOffice365AdminPassword.Direction.ToString(), true, false));
            AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));

            // Goes in through the overload without an _ItemProp. By default this is the "All"
            // literal set in the constructor.
            oLstArgs.Add(new ScriptArgument("SHOWPERMISSIONFORASPECIFICUSERORALL", typeof(string), SHOWPERMISSIONFORASPECIFICUSERORALL.Get(context), SHOWPERMISSIONFORASPECIFICUSERORALL.Direction.ToString(), true));
            oLstArgs.Add(new ScriptArgument("EmailOfMailbox", EmailOfMailbox_ItemProp, typeof(string), EmailOfMailbox.Get(context), EmailOfMailbox.Direction.ToString(), true));
            AddLinkedOjbect("EmailOfMailbox", EmailOfMailbox_Item.Get(context));
            oLstArgs.Add(new ScriptArgument("EmailOfUserWhoHasAccess", EmailOfUserWhoHasAccess_ItemProp, typeof(string), EmailOfUserWhoHasAccess.Get(context), EmailOfUserWhoHasAccess.Direction.ToString(), true));
            AddLinkedOjbect("EmailOfUserWhoHasAccess", EmailOfUserWhoHasAccess_Item.Get(context));

            // Outputs pass the context and the OutArgument rather than a value, each with false as
            // the final flag.
            oLstArgs.Add(new ScriptArgument("Permissions", typeof(IEnumerable<object>), context, Permissions, false));
            oLstArgs.Add(new ScriptArgument("PermissionsEntryCount", typeof(int), context, PermissionsEntryCount, false));
            oLstArgs.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            oLstArgs.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
            oLstArgs.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64, false));
            // Default argument
            oLstArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

			// The single hand-off point. Every entry must already be in oLstArgs when this runs.
			Execute64bit(oLstArgs, RunspaceType.rtNone, OutputType.Xml);
        }

    }
}
