/*
 * Defines a workflow activity that gathers everything for an FTP upload: host, user, password,
 * remote path, remote file name, local file and an overwrite switch, with the inherited int Result
 * as its only output. Host, user, remote path, remote file and local file are required through
 * ValidateRequiredString. Password and the overwrite switch use the RequiredArgument attribute
 * instead. Execute decrypts the password, packs each input with its linked object, adds the switch
 * and Result, and passes the list to ExecuteDebug.
 */
using System.Activities;
using ValnoLix;

namespace PolicyExecutor
{
    public sealed class UploadFileToFTP : ScriptActivity
    {
        public UploadFileToFTP()
        {
            DisplayName = Activity_ResourceText.UploadFileToFTP_DisplayName; //needed for proper customization in workflow designer

            // Gives the switch a literal true through the implicit bool-to-InArgument conversion,
            // so true is what reaches the script unless the workflow sets it otherwise.
            OverwriteExistingFile = true;
        }

        #region Arguments & Variables Definition SECTION

        #region REGION_Add_LinkedIn_Activity_Picker_For_InArgument
        public InArgument<string> Host { get; set; }
        public string Host_DisplayArg { get; set; }
        public InArgument<object> Host_Item { get; set; }
        public string Host_ItemProp { get; set; }
        #endregion REGION_Add_LinkedIn_Activity_Picker_For_InArgument
        #region REGION_Add_LinkedIn_Activity_Picker_For_InArgument
        public InArgument<string> User { get; set; }
        public string User_DisplayArg { get; set; }
        public InArgument<object> User_Item { get; set; }
        public string User_ItemProp { get; set; }
        #endregion REGION_Add_LinkedIn_Activity_Picker_For_InArgument
        #region REGION_Add_LinkedIn_Activity_Picker_For_InArgument
        /// <summary>
        /// RequiredArgument makes the workflow runtime report a validation error when Password is
        /// left unbound, unlike ListFTPFiles, where the password is optional.
        /// </summary>
        [RequiredArgument]
        public InArgument<Password> Password { get; set; }
        public string Password_DisplayArg { get; set; }
        public InArgument<object> Password_Item { get; set; }
        public string Password_ItemProp { get; set; }
        #endregion REGION_Add_LinkedIn_Activity_Picker_For_InArgument
        #region REGION_Add_LinkedIn_Activity_Picker_For_InArgument
        public InArgument<string> RemotePath { get; set; }
        public string RemotePath_DisplayArg { get; set; }
        public InArgument<object> RemotePath_Item { get; set; }
        public string RemotePath_ItemProp { get; set; }
        #endregion REGION_Add_LinkedIn_Activity_Picker_For_InArgument
        #region REGION_Add_LinkedIn_Activity_Picker_For_InArgument
        public InArgument<string> RemoteFile { get; set; }
        public string RemoteFile_DisplayArg { get; set; }
        public InArgument<object> RemoteFile_Item { get; set; }
        public string RemoteFile_ItemProp { get; set; }
        #endregion REGION_Add_LinkedIn_Activity_Picker_For_InArgument
        #region REGION_Add_LinkedIn_Activity_Picker_For_InArgument
        public InArgument<string> LocalFile { get; set; }
        public string LocalFile_DisplayArg { get; set; }
        public InArgument<object> LocalFile_Item { get; set; }
        public string LocalFile_ItemProp { get; set; }
        #endregion REGION_Add_LinkedIn_Activity_Picker_For_InArgument
        #region REGION_Add_LinkedIn_Activity_Picker_For_InArgument
        /// <summary>
        /// Also marked RequiredArgument; the constructor default already binds it, so the error
        /// appears only if the binding is cleared.
        /// </summary>
        [RequiredArgument]
        public InArgument<bool> OverwriteExistingFile { get; set; }
        #endregion REGION_Add_LinkedIn_Activity_Picker_For_InArgument
        
        #endregion Arguments & Variables Definition SECTION

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            #region Add Check For Required Args
            ValidateRequiredString(metadata, Activity_ResourceText.UploadFileToFTP_IP_Host_Label, Host_DisplayArg);
            // The string fields are checked through their _DisplayArg properties; the two
            // attribute-marked arguments are not repeated here.
            ValidateRequiredString(metadata, Activity_ResourceText.UploadFileToFTP_IP_User_Label, User_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UploadFileToFTP_IP_RemotePath_Label, RemotePath_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UploadFileToFTP_IP_RemoteFile_Label, RemoteFile_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UploadFileToFTP_IP_LocalFile_Label, LocalFile_DisplayArg);

            #endregion

        }

        protected override void Execute(NativeActivityContext context)
        {
            var listScriptArguments = new System.Collections.Generic.List<ScriptArgument>();
            // Emptied at the start of each run so linked objects from an earlier run of this
            // instance are not kept.
            m_dicRunParameters.Clear();

            listScriptArguments.Add(new ScriptArgument("Host", this.Host_ItemProp, typeof(string), this.Host.Get(context), this.Host.Direction.ToString(), true));
            AddLinkedOjbect("Host", this.Host_Item.Get(context));
            listScriptArguments.Add(new ScriptArgument("User", this.User_ItemProp, typeof(string), this.User.Get(context), this.User.Direction.ToString(), true));
            AddLinkedOjbect("User", this.User_Item.Get(context));
            // The Password value is cast to string and decrypted before the ScriptArgument is
            // built, so the decrypted text is what ExecuteDebug receives; this overload takes an
            // extra trailing false.
            listScriptArguments.Add(new ScriptArgument("Password", this.Password_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)this.Password.Get(context)), this.Password.Direction.ToString(), true, false));
            AddLinkedOjbect("Password", this.Password_Item.Get(context));
            listScriptArguments.Add(new ScriptArgument("RemotePath", this.RemotePath_ItemProp, typeof(string), this.RemotePath.Get(context), this.RemotePath.Direction.ToString(), true));
            AddLinkedOjbect("RemotePath", this.RemotePath_Item.Get(context));
            listScriptArguments.Add(new ScriptArgument("RemoteFile", this.RemoteFile_ItemProp, typeof(string), this.RemoteFile.Get(context), this.RemoteFile.Direction.ToString(), true));
            AddLinkedOjbect("RemoteFile", this.RemoteFile_Item.Get(context));
            listScriptArguments.Add(new ScriptArgument("LocalFile", this.LocalFile_ItemProp, typeof(string), this.LocalFile.Get(context), this.LocalFile.Direction.ToString(), true));
            AddLinkedOjbect("LocalFile", this.LocalFile_Item.Get(context));
            // The switch has no linked-object picker, so it takes the overload without an item
            // property and no AddLinkedOjbect call follows; its final flag is false.
            listScriptArguments.Add(new ScriptArgument("OverwriteExistingFile", typeof(bool), this.OverwriteExistingFile.Get(context), this.OverwriteExistingFile.Direction.ToString(), false));
            // Result is the only output here; no data output is declared, unlike the listing and
            // search activities.
            listScriptArguments.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            ExecuteDebug(listScriptArguments);
        }
    }
}
