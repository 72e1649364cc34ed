/*
 * Workflow activity that collects FTP connection details (host, user, password), a remote file
 * path, a local save-as name and an overwrite flag into a ScriptArgument list for ExecuteDebug,
 * with Result as the output. CacheMetadata requires display text for the host, user, remote file
 * and save-as name. The password and the overwrite flag are covered by the RequiredArgument
 * attribute instead. Before the password enters the list, Execute casts it to string and passes it
 * through EncryptUtil.Decrypt. Every value is read in the current context, and linked objects are
 * registered under the same names as their arguments.
 */
using System;
using System.Collections.Generic;
using System.Activities;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Activities.Expressions;
using System.Activities.Statements;
using System.Activities.Validation;
using System.Activities.XamlIntegration;

using GVCommon;

namespace PolicyExecutor
{
    public sealed class DownloadFileFromFTP : ScriptActivity
    {
        /// <summary>
        /// Each string input has four properties: the value, the display text checked in
        /// CacheMetadata, a linked object, and the ItemProp string sent with the value.
        /// </summary>
        public InArgument<string> Host { get; set; }
        public string Host_DisplayArg { get; set; }
        public InArgument<Object> Host_Item { get; set; }
        public string Host_ItemProp { get; set; }

        public InArgument<string> User { get; set; }
        public string User_DisplayArg { get; set; }
        public InArgument<Object> User_Item { get; set; }
        public string User_ItemProp { get; set; }
        
        /// <summary>
        /// Password has no ValidateRequiredString check. This attribute instead makes the workflow
        /// validator report an error when the argument is unbound.
        /// </summary>
        [RequiredArgumentAttribute]
        public InArgument<Password> Password { get; set; }
        public string Password_DisplayArg { get; set; }
        public InArgument<Object> Password_Item { get; set; }
        public string Password_ItemProp { get; set; }

        public InArgument<string> RemoteFile { get; set; }
        public string RemoteFile_DisplayArg { get; set; }
        public InArgument<Object> RemoteFile_Item { get; set; }
        public string RemoteFile_ItemProp { get; set; }

        public InArgument<string> SaveAsFileName { get; set; }
        public string SaveAsFileName_DisplayArg { get; set; }
        public InArgument<Object> SaveAsFileName_Item { get; set; }
        public string SaveAsFileName_ItemProp { get; set; }

        /// <summary>
        /// The attribute marks this argument as required, but the constructor's default of true
        /// already binds it, so validation passes unless the binding is cleared.
        /// </summary>
        [RequiredArgumentAttribute]
        public InArgument<bool> OverwriteExistingFile { get; set; }
                
        public DownloadFileFromFTP(): base()
        {
            this.DisplayName = Activity_ResourceText.DownloadFileFromFTP_DisplayName;
            // The literal conversion sets overwriting on by default.
            OverwriteExistingFile = true;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.DownloadFileFromFTP_IP_Host_Label, Host_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.DownloadFileFromFTP_IP_User_Label, User_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.DownloadFileFromFTP_IP_RemoteFile_Label, RemoteFile_DisplayArg);
            // These four checks look at display text only, and Password and OverwriteExistingFile
            // are left to the RequiredArgument attribute.
            ValidateRequiredString(metadata, Activity_ResourceText.DownloadFileFromFTP_IP_SaveAsFileName_Label, SaveAsFileName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgument = new List<ScriptArgument>();

            // Because the dictionary lives on the instance, it is cleared so an earlier run's
            // linked objects are not reused.
            m_dicRunParameters.Clear();
            
            lstScriptArgument.Add(new ScriptArgument("Host", this.Host_ItemProp, typeof(string), this.Host.Get(context), this.Host.Direction.ToString(), true));
            AddLinkedOjbect("Host", this.Host_Item.Get(context));

            lstScriptArgument.Add(new ScriptArgument("User", this.User_ItemProp, typeof(string), this.User.Get(context), this.User.Direction.ToString(), true));
            AddLinkedOjbect("User", this.User_Item.Get(context));

            // The Password value is cast to string and run through EncryptUtil.Decrypt, so the
            // list holds that call's result rather than the value stored in the workflow, while
            // typeof(Password) is still given as the type. The overload with a trailing false is
            // the one used here.
            lstScriptArgument.Add(new ScriptArgument("Password", this.Password_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)this.Password.Get(context)), this.Password.Direction.ToString(),
                true, false));
            // The password's linked object is registered as read, without going through Decrypt.
            AddLinkedOjbect("Password", this.Password_Item.Get(context));

            lstScriptArgument.Add(new ScriptArgument("RemoteFile", this.RemoteFile_ItemProp, typeof(string), this.RemoteFile.Get(context), this.RemoteFile.Direction.ToString(),  true));
            AddLinkedOjbect("RemoteFile", this.RemoteFile_Item.Get(context));

            lstScriptArgument.Add(new ScriptArgument("SaveAsFileName", this.SaveAsFileName_ItemProp, typeof(string), this.SaveAsFileName.Get(context), this.SaveAsFileName.Direction.ToString(), true));
            AddLinkedOjbect("SaveAsFileName", this.SaveAsFileName_Item.Get(context));

            // OverwriteExistingFile has no ItemProp or linked object, and unlike the string inputs
            // its last flag is false.
            lstScriptArgument.Add(new ScriptArgument("OverwriteExistingFile", typeof(bool), this.OverwriteExistingFile.Get(context), this.OverwriteExistingFile.Direction.ToString(), false));
            
            // Result is added last as the argument object plus the context.
            lstScriptArgument.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            ExecuteDebug(lstScriptArgument);
        }
    }
}
