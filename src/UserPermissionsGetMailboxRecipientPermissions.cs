/*
 * Sends admin credentials and one mailbox name to Execute64bit as a ScriptArgument list, with
 * RunspaceType.rtNone and OutputType.Xml. It registers the Permissions, PermissionsEntryCount,
 * OutPut_64, ResultString, Results_x64 and Result outputs. CacheMetadata checks the username,
 * password and Mailboxtocheck display strings with ValidateRequiredString. Execute clears
 * m_dicRunParameters first, then adds each input together with its linked _Item object.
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
    /// Sealed activity with three inputs, each in the value, _DisplayArg, _Item and _ItemProp
    /// pattern, and no default literal.
    /// </summary>
    public sealed class UserPermissionsGetMailboxRecipientPermissions : ScriptActivity
    {

        public UserPermissionsGetMailboxRecipientPermissions()
            :base()
        {
            DisplayName = ValnoLix.Activity_ResourceText.UserPermissionsGetMailboxRecipientPermissions_DisplayName;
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
        /// The only mailbox input here. Execute forwards it under the exact key "Mailboxtocheck",
        /// so the casing must stay as it is.
        /// </summary>
        public InArgument<string> Mailboxtocheck { get; set; }
        /// <summary>
        /// Used for showing value of DisplayArguments property from Orchestrator, Designer or from where this activity is being hosted
        /// </summary>
        public string Mailboxtocheck_DisplayArg { get; set; }
        
        public InArgument<object> Mailboxtocheck_Item { get; set; }

        public string Mailboxtocheck_ItemProp { get; set; }
        #endregion

		#region OP Arguments
        
        public OutArgument<IEnumerable<object>> Permissions { get; set; }
        /// <summary>
        /// Uses the PermissionsEntryCount spelling, and Execute passes the identical key string.
        /// </summary>
        public OutArgument<int> PermissionsEntryCount { get; set; }
        public OutArgument<string> OutPut_64 { get; set; }
        public OutArgument<string> ResultString { get; set; }
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }
        #endregion

        /// <summary>
        /// Inherited metadata first, then one ValidateRequiredString call per input, three in all.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
			ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.UserPermissionsGetMailboxRecipientPermissions_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.UserPermissionsGetMailboxRecipientPermissions_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.UserPermissionsGetMailboxRecipientPermissions_IP_Mailboxtocheck_Label, Mailboxtocheck_DisplayArg);
        }

        /// <summary>
        /// Nine entries in order: three inputs, five outputs, Result. They are passed to
        /// Execute64bit once, and this method assigns no output.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> oLstArgs = new List<ScriptArgument>();

            //input arguments
			m_dicRunParameters.Clear();
			oLstArgs.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string), SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(), true));
            AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));
            // The Password is cast to string, decrypted through EncryptUtil.Decrypt and added with
            // the extra trailing false that only this entry uses.
            oLstArgs.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)SOffice365AdminPassword.Get(context)), SOffice365AdminPassword.Direction.ToString(), true, false));
            AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));

            // Paired with the AddLinkedOjbect call below under the same key, so both must change
            // together.
            oLstArgs.Add(new ScriptArgument("Mailboxtocheck", Mailboxtocheck_ItemProp, typeof(string), Mailboxtocheck.Get(context), Mailboxtocheck.Direction.ToString(), true));
            AddLinkedOjbect("Mailboxtocheck", Mailboxtocheck_Item.Get(context));

            // Output slots pass the context and the OutArgument instead of a read value.
            oLstArgs.Add(new ScriptArgument("Permissions", typeof(IEnumerable<object>), context, Permissions, false));
            oLstArgs.Add(new ScriptArgument("PermissionsEntryCount", typeof(int), context, PermissionsEntryCount, false));
            oLstArgs.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            oLstArgs.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
            oLstArgs.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64, false));
            // Default argument
            oLstArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

			// Runs only after the list is complete, so new arguments go above this line.
			Execute64bit(oLstArgs, RunspaceType.rtNone, OutputType.Xml);
        }

    }
}
