/*
 * Gathers this activity's inputs and output slots into one list of ScriptArgument entries and
 * hands it to Execute64bit with RunspaceType.rtNone and OutputType.Xml. CacheMetadata first runs
 * the inherited metadata step, then passes the _DisplayArg text of the admin username, admin
 * password, mailbox email and folder path to ValidateRequiredString. Execute clears
 * m_dicRunParameters and reads each input from the context in a fixed order. Each input is paired
 * with its _ItemProp string, and its _Item object is registered under the same name through
 * AddLinkedOjbect. Outputs go in as OutArgument-plus-context entries, and the inherited Result
 * comes last.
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
    /// Sealed activity whose public arguments are its whole interface. Every input except
    /// SHOWPERMISSIONFORASPECIFICUSERORALL comes as a set of four members: the InArgument value, a
    /// _DisplayArg string, an _Item object and an _ItemProp string.
    /// </summary>
    public sealed class UserPermissionGetMailboxFolderPermissions : ScriptActivity
    {

        public UserPermissionGetMailboxFolderPermissions()
            :base()
        {
            DisplayName = ValnoLix.Activity_ResourceText.UserPermissionGetMailboxFolderPermissions_DisplayName;
            // Assigning a string to an InArgument<string> uses its implicit conversion to a
            // literal. A newly created activity therefore already binds this argument to "All" and
            // meets the RequiredArgument rule until a designer replaces the value.
            SHOWPERMISSIONFORASPECIFICUSERORALL = "All";
        }
         
		#region IP Arguments        
        
		/// <summary>
		/// Execute forwards this value under the name "SOffice365AdminUsername". Renaming the
		/// property means changing that string as well.
		/// </summary>
		public InArgument<string> SOffice365AdminUsername { get; set; }
        /// <summary>
        /// Used for showing value of DisplayArguments property from Orchestrator, Designer or from where this activity is being hosted
        /// </summary>
        public string SOffice365AdminUsername_DisplayArg { get; set; }
        
        /// <summary>
        /// Read from the context in Execute and passed to AddLinkedOjbect under the same name key
        /// as the username argument.
        /// </summary>
        public InArgument<object> SOffice365AdminUsername_Item { get; set; }

        /// <summary>
        /// A plain string, not an InArgument, so it is set at design time and handed to the
        /// ScriptArgument as it stands, with no context read.
        /// </summary>
        public string SOffice365AdminUsername_ItemProp { get; set; }

        /// <summary>
        /// Declared as InArgument&lt;Password&gt;. Execute casts the read value to string and runs
        /// it through EncryptUtil.Decrypt, so the list receives the returned text and not the
        /// stored Password.
        /// </summary>
        public InArgument<Password> SOffice365AdminPassword { get; set; }
        /// <summary>
        /// Used for showing value of DisplayArguments property from Orchestrator, Designer or from where this activity is being hosted
        /// </summary>
        public string SOffice365AdminPassword_DisplayArg { get; set; }
        
        public InArgument<object> SOffice365AdminPassword_Item { get; set; }

        public string SOffice365AdminPassword_ItemProp { get; set; }

        
        /// <summary>
        /// The only input marked RequiredArgument. Four other inputs are checked through
        /// ValidateRequiredString instead, and EmailOfUserWhoNeedsAccess and AccessRightsName are
        /// checked in neither way. This input has no _DisplayArg, _Item or _ItemProp companions.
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

        
        public InArgument<string> FolderPath { get; set; }
        /// <summary>
        /// Used for showing value of DisplayArguments property from Orchestrator, Designer or from where this activity is being hosted
        /// </summary>
        public string FolderPath_DisplayArg { get; set; }
        
        public InArgument<object> FolderPath_Item { get; set; }

        public string FolderPath_ItemProp { get; set; }

        
        public InArgument<string> EmailOfUserWhoNeedsAccess { get; set; }
        /// <summary>
        /// Used for showing value of DisplayArguments property from Orchestrator, Designer or from where this activity is being hosted
        /// </summary>
        public string EmailOfUserWhoNeedsAccess_DisplayArg { get; set; }
        
        public InArgument<object> EmailOfUserWhoNeedsAccess_Item { get; set; }

        public string EmailOfUserWhoNeedsAccess_ItemProp { get; set; }

        
        public InArgument<string> AccessRightsName { get; set; }
        /// <summary>
        /// Used for showing value of DisplayArguments property from Orchestrator, Designer or from where this activity is being hosted
        /// </summary>
        public string AccessRightsName_DisplayArg { get; set; }
        
        public InArgument<object> AccessRightsName_Item { get; set; }

        public string AccessRightsName_ItemProp { get; set; }
        #endregion

		#region OP Arguments
        
        /// <summary>
        /// Execute registers this under the key "Permissions" together with the context, so that
        /// key must keep matching the property name.
        /// </summary>
        public OutArgument<IEnumerable<object>> Permissions { get; set; }
        /// <summary>
        /// Named PermissionsRecordCount here, while the recipient-permission activities use
        /// PermissionsEntryCount. The key string in Execute follows each class's own property name.
        /// </summary>
        public OutArgument<int> PermissionsRecordCount { get; set; }
        public OutArgument<string> OutPut_64 { get; set; }
        public OutArgument<string> ResultString { get; set; }
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }
        #endregion

        /// <summary>
        /// Design-time check. The inherited metadata step runs first, then each required text input
        /// is checked by its resource label and its current _DisplayArg string.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
			// The check receives the _DisplayArg text, not the InArgument. It therefore sees what
			// the host wrote into that display string, not a value bound at run time.
			ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.UserPermissionGetMailboxFolderPermissions_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.UserPermissionGetMailboxFolderPermissions_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.UserPermissionGetMailboxFolderPermissions_IP_EmailOfMailbox_Label, EmailOfMailbox_DisplayArg);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.UserPermissionGetMailboxFolderPermissions_IP_FolderPath_Label, FolderPath_DisplayArg);
        }

        /// <summary>
        /// Builds the list in three groups: the seven inputs, the five outputs, then the inherited
        /// Result. It then makes a single Execute64bit call. This method itself sets no
        /// OutArgument.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> oLstArgs = new List<ScriptArgument>();

            //input arguments
			m_dicRunParameters.Clear();
			// m_dicRunParameters is a field of the activity object, so the Clear just above keeps
			// whatever an earlier Execute left there out of this run. Each input entry carries a
			// name, its _ItemProp, the declared type and the value read now. Direction.ToString()
			// passes the direction as text, which is "In" for these.
			oLstArgs.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string), SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(), true));
            // Uses the same name key as the ScriptArgument just added, which ties the _Item object
            // to that argument. Keep both strings equal when renaming.
            AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));
            // This entry uses an overload with one more trailing false than the other inputs. Its
            // value is whatever EncryptUtil.Decrypt returns for the stored Password cast to
            // string.
            oLstArgs.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)SOffice365AdminPassword.Get(context)), SOffice365AdminPassword.Direction.ToString(), true, false));
            AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));

            // There is no _ItemProp and no AddLinkedOjbect call for this input, so it uses the
            // shorter ScriptArgument overload. Its value is "All" unless the designer rebound it.
            oLstArgs.Add(new ScriptArgument("SHOWPERMISSIONFORASPECIFICUSERORALL", typeof(string), SHOWPERMISSIONFORASPECIFICUSERORALL.Get(context), SHOWPERMISSIONFORASPECIFICUSERORALL.Direction.ToString(), true));
            oLstArgs.Add(new ScriptArgument("EmailOfMailbox", EmailOfMailbox_ItemProp, typeof(string), EmailOfMailbox.Get(context), EmailOfMailbox.Direction.ToString(), true));
            AddLinkedOjbect("EmailOfMailbox", EmailOfMailbox_Item.Get(context));
            oLstArgs.Add(new ScriptArgument("FolderPath", FolderPath_ItemProp, typeof(string), FolderPath.Get(context), FolderPath.Direction.ToString(), true));
            AddLinkedOjbect("FolderPath", FolderPath_Item.Get(context));
            oLstArgs.Add(new ScriptArgument("EmailOfUserWhoNeedsAccess", EmailOfUserWhoNeedsAccess_ItemProp, typeof(string), EmailOfUserWhoNeedsAccess.Get(context), EmailOfUserWhoNeedsAccess.Direction.ToString(), true));
            AddLinkedOjbect("EmailOfUserWhoNeedsAccess", EmailOfUserWhoNeedsAccess_Item.Get(context));
            oLstArgs.Add(new ScriptArgument("AccessRightsName", AccessRightsName_ItemProp, typeof(string), AccessRightsName.Get(context), AccessRightsName.Direction.ToString(), true));
            AddLinkedOjbect("AccessRightsName", AccessRightsName_Item.Get(context));

            // Output entries pass the context and the OutArgument itself instead of a read value.
            // Their last flag is false, where every input passes true.
            oLstArgs.Add(new ScriptArgument("Permissions", typeof(IEnumerable<object>), context, Permissions, false));
            oLstArgs.Add(new ScriptArgument("PermissionsRecordCount", typeof(int), context, PermissionsRecordCount, false));
            oLstArgs.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            oLstArgs.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
            oLstArgs.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64, false));
            // Default argument
            oLstArgs.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

			// Called only after all thirteen entries are in the list, so any new argument must be
			// added above this line.
			Execute64bit(oLstArgs, RunspaceType.rtNone, OutputType.Xml);
        }

    }
}
