/*
 * Forwards admin credentials, a mailbox email and the email of the user whose access is concerned
 * to Execute64bit as one ScriptArgument list, with RunspaceType.rtNone and OutputType.Xml.
 * CacheMetadata runs ValidateRequiredString on the _DisplayArg text of all four inputs. Execute
 * clears m_dicRunParameters and adds each input with its _ItemProp, pairing each with an
 * AddLinkedOjbect call under the same name. It then adds three output slots and the inherited
 * Result.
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
    /// Sealed activity with four inputs, each carrying value, _DisplayArg, _Item and _ItemProp
    /// members, and no mode argument or default literal.
    /// </summary>
    public sealed class UserPermissionRemoveSendAsPermission : ScriptActivity
    {

        public UserPermissionRemoveSendAsPermission()
            :base()
        {
            DisplayName = ValnoLix.Activity_ResourceText.UserPermissionRemoveSendAsPermission_DisplayName;
        }
         
		#region IP Arguments        
        
		public InArgument<string> SOffice365AdminUsername { get; set; }
        /// <summary>
        /// Used for showing value of DisplayArguments property from Orchestrator, Designer or from where this activity is being hosted
        /// </summary>
        public string SOffice365AdminUsername_DisplayArg { get; set; }
        
        public InArgument<object> SOffice365AdminUsername_Item { get; set; }

        public string SOffice365AdminUsername_ItemProp { get; set; }

        /// <summary>
        /// Read as a Password, then cast to string and passed through EncryptUtil.Decrypt in
        /// Execute before it enters the list.
        /// </summary>
        public InArgument<Password> SOffice365AdminPassword { get; set; }
        /// <summary>
        /// Used for showing value of DisplayArguments property from Orchestrator, Designer or from where this activity is being hosted
        /// </summary>
        public string SOffice365AdminPassword_DisplayArg { get; set; }
        
        public InArgument<object> SOffice365AdminPassword_Item { get; set; }

        public string SOffice365AdminPassword_ItemProp { get; set; }

        
        public InArgument<string> EmailOfMailbox { get; set; }
        /// <summary>
        /// Used for showing value of DisplayArguments property from Orchestrator, Designer or from where this activity is being hosted
        /// </summary>
        public string EmailOfMailbox_DisplayArg { get; set; }
        
        public InArgument<object> EmailOfMailbox_Item { get; set; }

        public string EmailOfMailbox_ItemProp { get; set; }

        
        /// <summary>
        /// One of the four inputs validated in CacheMetadata. Its value and linked object are both
        /// forwarded under the key "EmailOfUserWhoNeedsAccess".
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
        /// Only these three outputs and the inherited Result are registered; there is no
        /// Permissions collection.
        /// </summary>
        public OutArgument<string> OutPut_64 { get; set; }
        public OutArgument<string> ResultString { get; set; }
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }
        #endregion

        /// <summary>
        /// Runs the inherited metadata step, then checks each of the four inputs by resource label
        /// and _DisplayArg string.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
			ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.UserPermissionRemoveSendAsPermission_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.UserPermissionRemoveSendAsPermission_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.UserPermissionRemoveSendAsPermission_IP_EmailOfMailbox_Label, EmailOfMailbox_DisplayArg);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.UserPermissionRemoveSendAsPermission_IP_EmailOfUserWhoNeedsAccess_Label, EmailOfUserWhoNeedsAccess_DisplayArg);
        }

        /// <summary>
        /// Eight entries in order (four inputs, three outputs, Result), followed by one
        /// Execute64bit call. Outputs are not assigned here.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> oLstArgs = new List<ScriptArgument>();

            //input arguments
			m_dicRunParameters.Clear();
			// Comes after the Clear above, so m_dicRunParameters starts empty before the first
			// AddLinkedOjbect of this run.
			oLstArgs.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string), SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(), true));
            AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));
            // This entry uses the overload with an extra trailing false and passes the value
            // EncryptUtil.Decrypt returns.
            oLstArgs.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)SOffice365AdminPassword.Get(context)), SOffice365AdminPassword.Direction.ToString(), true, false));
            AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));

            oLstArgs.Add(new ScriptArgument("EmailOfMailbox", EmailOfMailbox_ItemProp, typeof(string), EmailOfMailbox.Get(context), EmailOfMailbox.Direction.ToString(), true));
            AddLinkedOjbect("EmailOfMailbox", EmailOfMailbox_Item.Get(context));
            // Name key, _ItemProp and linked object all use "EmailOfUserWhoNeedsAccess". A rename
            // must update the string in both calls.
            oLstArgs.Add(new ScriptArgument("EmailOfUserWhoNeedsAccess", EmailOfUserWhoNeedsAccess_ItemProp, typeof(string), EmailOfUserWhoNeedsAccess.Get(context), EmailOfUserWhoNeedsAccess.Direction.ToString(), true));
            AddLinkedOjbect("EmailOfUserWhoNeedsAccess", EmailOfUserWhoNeedsAccess_Item.Get(context));

            // Outputs are described by context plus OutArgument, with false as the last flag.
            oLstArgs.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            oLstArgs.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
            oLstArgs.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64, false));
            // Default argument
            oLstArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

			// The single call that receives the finished list, so new entries belong above it.
			Execute64bit(oLstArgs, RunspaceType.rtNone, OutputType.Xml);
        }

    }
}
