/*
 * Defines a workflow activity that collects FTP connection inputs (host, user, password, remote
 * directory) and declares an output holding a sequence of objects. Design-time validation requires
 * only the host and remote directory, leaving user and password unchecked. At run time the
 * password goes through EncryptUtil.Decrypt before being packed. All inputs, their linked objects
 * and the two outputs are then handed to ExecuteDebug.
 */
using System.Activities;
using System.Collections.Generic;
using ValnoLix;

namespace PolicyExecutor
{
    public sealed class ListFTPFiles : ScriptActivity
    {
        public ListFTPFiles()
        {
            DisplayName = Activity_ResourceText.ListFTPFiles_DisplayName; //needed for proper customization in workflow designer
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
        /// Execute casts this value to string and runs it through EncryptUtil.Decrypt, so what the
        /// argument holds is the input to Decrypt, not the text passed on.
        /// </summary>
        public InArgument<Password> Password { get; set; }
        public string Password_DisplayArg { get; set; }
        public InArgument<object> Password_Item { get; set; }
        public string Password_ItemProp { get; set; }
        #endregion REGION_Add_LinkedIn_Activity_Picker_For_InArgument
        #region REGION_Add_LinkedIn_Activity_Picker_For_InArgument
        public InArgument<string> RemoteDirectory { get; set; }
        public string RemoteDirectory_DisplayArg { get; set; }
        public InArgument<object> RemoteDirectory_Item { get; set; }
        public string RemoteDirectory_ItemProp { get; set; }
        #endregion REGION_Add_LinkedIn_Activity_Picker_For_InArgument
        /// <summary>
        /// Typed as IEnumerable&lt;object&gt;, so consumers must cast each element themselves.
        /// </summary>
        public OutArgument<IEnumerable<object>> RemoteObjects { get; set; }
        
        #endregion //Arguments & Variables Definition SECTION

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            #region Add Check For Required Args
            // These checks read the _DisplayArg strings, not the InArguments.
            ValidateRequiredString(metadata, Activity_ResourceText.ListFTPFiles_IP_Host_Label, Host_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.ListFTPFiles_IP_RemoteDirectory_Label, RemoteDirectory_DisplayArg);

            #endregion

        }

        protected override void Execute(NativeActivityContext context)
        {
            var listScriptArguments = new System.Collections.Generic.List<ScriptArgument>();
            // Reset per run so entries from an earlier execution of this instance do not linger in
            // the inherited dictionary.
            m_dicRunParameters.Clear();

            listScriptArguments.Add(new ScriptArgument("Host", this.Host_ItemProp, typeof(string), this.Host.Get(context), this.Host.Direction.ToString(), true));
            AddLinkedOjbect("Host", this.Host_Item.Get(context));
            listScriptArguments.Add(new ScriptArgument("User", this.User_ItemProp, typeof(string), this.User.Get(context), this.User.Direction.ToString(), true));
            AddLinkedOjbect("User", this.User_Item.Get(context));
            // Decrypt runs before the argument is built, so the ScriptArgument carries the
            // decrypted text; this overload also takes one more trailing flag, false, than the
            // other inputs.
            listScriptArguments.Add(new ScriptArgument("Password", this.Password_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)this.Password.Get(context)), this.Password.Direction.ToString(), true, false));
            // Registered under the same name as the ScriptArgument above; keep them identical.
            AddLinkedOjbect("Password", this.Password_Item.Get(context));
            listScriptArguments.Add(new ScriptArgument("RemoteDirectory", this.RemoteDirectory_ItemProp, typeof(string), this.RemoteDirectory.Get(context), this.RemoteDirectory.Direction.ToString(), true));
            AddLinkedOjbect("RemoteDirectory", this.RemoteDirectory_Item.Get(context));
            listScriptArguments.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));
            listScriptArguments.Add(new ScriptArgument("RemoteObjects", typeof(IEnumerable<object>), context, this.RemoteObjects, false));

            ExecuteDebug(listScriptArguments);
        }
    }
}
