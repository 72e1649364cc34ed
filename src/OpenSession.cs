/*
 * Workflow activity that opens an SSH session. It takes a server, user name, password and port,
 * with the port defaulting to 22, decrypts the password, and passes the four inputs with a subset
 * of the declared outputs to ExecuteDebug. CacheMetadata validates the display text of the three
 * string inputs, and for the port it checks both the display text and the argument. In Execute
 * each input entry is followed by AddLinkedOjbect with the same key, and the port input is keyed
 * Port although its property is PortNumber.
 */
using GVCommon;
using log4net;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;

namespace PolicyExecutor
{
    public sealed class OpenSession : ScriptActivity
    {
        #region Arguments
        [Description("The SSH server name or IP Address.")]
        public InArgument<string> SSHServer { get; set; }
        public string SSHServer_DisplayArg { get; set; }
        public InArgument<object> SSHServer_Item { get; set; }
        public string SSHServer_ItemProp { get; set; }

        [Description("The user name for SSH access.")]
        public InArgument<string> UserName { get; set; }
        public string UserName_DisplayArg { get; set; }
        public InArgument<object> UserName_Item { get; set; }
        public string UserName_ItemProp { get; set; }

        [Description("The password for SSH access.")]
        public InArgument<Password> Password { get; set; }
        public string Password_DisplayArg { get; set; }
        public InArgument<object> Password_Item { get; set; }
        public string Password_ItemProp { get; set; }

        [Description("The port number for SSH access.")]
        public InArgument<double> PortNumber { get; set; }
        public string PortNumber_DisplayArg { get; set; }
        public InArgument<object> PortNumber_Item { get; set; }
        public string PortNumber_ItemProp { get; set; }

        public OutArgument<string> IO { get; set; }

        public OutArgument<bool> ShellOpened { get; set; }

        public OutArgument<bool> ShellConnected { get; set; }
        public OutArgument<bool> RemoveTerminalEmulationCharacters { get; set; }
        public OutArgument<string> ExpectPattern { get; set; }
        public OutArgument<bool> Connected { get; set; }
        public OutArgument<string> Cipher { get; set; }
        public OutArgument<string> Mac { get; set; }
        public OutArgument<string> ServerVersion { get; set; }
        public OutArgument<string> ClientVersion { get; set; }
        public OutArgument<string> Host { get; set; }
        public OutArgument<string> Host_Name_Arrow { get; set; }
        public OutArgument<string> HostKey { get; set; }
        public OutArgument<int> Port { get; set; }
        public OutArgument<string> Pwd { get; set; }
        public OutArgument<string> Username { get; set; }
        
        public OutArgument<string> SSHOutput { get; set; }
        #endregion

        public OpenSession()
        {
            DisplayName = GVCommon.Activity_ResourceText.OpenSession_DisplayName;
            // The int literal widens to double and then, through InArgument<double>'s implicit
            // conversion, becomes a literal argument, so new instances start with port 22, the
            // standard SSH port, until the designer sets another value.
            PortNumber = 22;
        }
        

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.OpenSession_IP_SSHServer_Label, SSHServer_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.OpenSession_IP_UserName_Label, UserName_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.OpenSession_IP_Password_Label, Password_DisplayArg);
            // Unlike the string checks, the number check also receives the PortNumber argument
            // itself alongside its display text; because of the constructor default, PortNumber is
            // non-null on a new instance even when the display text is empty.
            ValidateRequiredNumber(metadata, GVCommon.Activity_ResourceText.OpenSession_IP_PortNumber_Label, PortNumber_DisplayArg, PortNumber);
        }

        protected override void Execute(NativeActivityContext context)
        {
            // List of all activity's parameters/variables which should be handled for Debug Execute
            var scriptArguments = new List<ScriptArgument>();

            // Emptied before any entry is built for this run.
            m_dicRunParameters.Clear();

            // The value is evaluated from the context at this point, and the AddLinkedOjbect call
            // after it uses the same string key, SSHServer, for the object bound to
            // SSHServer_Item.
            scriptArguments.Add(new ScriptArgument("SSHServer", SSHServer_ItemProp, typeof(string), SSHServer.Get(context), SSHServer.Direction.ToString(), true));
            AddLinkedOjbect("SSHServer", SSHServer_Item.Get(context));   
            scriptArguments.Add(new ScriptArgument("UserName", UserName_ItemProp, typeof(string), UserName.Get(context), UserName.Direction.ToString(), true));
            AddLinkedOjbect("UserName", UserName_Item.Get(context));
            // Password.Get returns the Password type; the cast to string relies on a conversion
            // defined on that type, and EncryptUtil.Decrypt turns the result into the text the
            // entry carries. this.Password is the property, not the type of the same name.
            scriptArguments.Add(new ScriptArgument("Password", Password_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)this.Password.Get(context)), this.Password.Direction.ToString(), true));
            AddLinkedOjbect("Password", Password_Item.Get(context));
            // The entry is declared typeof(double) to match InArgument<double>, and it goes under
            // the key Port, so the AddLinkedOjbect call below uses Port too.
            scriptArguments.Add(new ScriptArgument("Port", PortNumber_ItemProp, typeof(double), PortNumber.Get(context), PortNumber.Direction.ToString(), true));
            AddLinkedOjbect("Port", PortNumber_Item.Get(context));


           
            // The string property Host_Name_Arrow is passed as string under the name
            // "HostNameArrow"; the script must use this name.
            scriptArguments.Add(new ScriptArgument("HostNameArrow", typeof(string), context, Host_Name_Arrow, false));
            // Host and HostNameArrow are added before the flags, and ExecuteDebug receives the
            // entries in the order they are added.
            scriptArguments.Add(new ScriptArgument("Host", typeof(string), context, Host, false));

            scriptArguments.Add(new ScriptArgument("ShellOpened", typeof(bool), context, ShellOpened, false));
            scriptArguments.Add(new ScriptArgument("ShellConnected", typeof(bool), context, ShellConnected, false));
            scriptArguments.Add(new ScriptArgument("RemoveTerminalEmulationCharacters", typeof(bool), context, RemoveTerminalEmulationCharacters, false));
            scriptArguments.Add(new ScriptArgument("Connected", typeof(bool), context, Connected, false));
            
            scriptArguments.Add(new ScriptArgument("SSHOutput", typeof(string), context, SSHOutput, false));
            scriptArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            // Execute method
            ExecuteDebug(scriptArguments);
        }
    }
}
