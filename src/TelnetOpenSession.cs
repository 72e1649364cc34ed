/*
 * Workflow activity that gathers host, user name, password, port, three prompt strings and a login
 * mode, and hands them with eight string outputs and an int Result to ExecuteDebug. CacheMetadata
 * runs when the workflow is validated and checks only host and port; the other inputs are not
 * checked there. Execute rebuilds the argument list on each run, following each grouped input with
 * an AddLinkedOjbect call under the same name, and ends with one ExecuteDebug call. The connection
 * outputs carry the same names as those of TelnetGetConnectionDetails.
 */
using System;
using System.Activities;
using System.Activities.Statements;
using System.Collections.Generic;
using System.ComponentModel;
using System.Management.Automation;
using System.Security;
using CloudSAAS.Shared.Model;
using GVCommon;

namespace PolicyExecutor
{
    #region Open Session
    public sealed class TelnetOpenSession : ScriptActivity
    {
        /// <summary>
        /// Each input is a four-member group; Execute passes the _ItemProp string with the value
        /// and links the object read from _Item, while _DisplayArg is read only by CacheMetadata,
        /// and only for host and port.
        /// </summary>
        public InArgument<String> HostNameOrIP { get; set; }
        public String HostNameOrIP_DisplayArg { get; set; }
        public InArgument<Object> HostNameOrIP_Item { get; set; }
        public String HostNameOrIP_ItemProp { get; set; }      
        public InArgument<String> UserName { get; set; }
        public String UserName_DisplayArg { get; set; }
        public InArgument<Object> UserName_Item { get; set; }
        public String UserName_ItemProp { get; set; }
        public InArgument<Password> Password { get; set; }
        public String Password_DisplayArg { get; set; }
        public InArgument<Object> Password_Item { get; set; }
        public String Password_ItemProp { get; set; }
        /// <summary>
        /// Port is a double, so a port of 23 is passed as the double 23.0, not an int.
        /// </summary>
        public InArgument<double> PortNumber { get; set; }
        public String PortNumber_DisplayArg { get; set; }
        public InArgument<Object> PortNumber_Item { get; set; }
        public String PortNumber_ItemProp { get; set; }      
        public InArgument<String> LoginPrompt { get; set; }
        public String LoginPrompt_DisplayArg { get; set; }
        public InArgument<Object> LoginPrompt_Item { get; set; }
        public String LoginPrompt_ItemProp { get; set; }     
        public InArgument<String> PasswordPrompt { get; set; }
        public String PasswordPrompt_DisplayArg { get; set; }
        public InArgument<Object> PasswordPrompt_Item { get; set; }
        public String PasswordPrompt_ItemProp { get; set; }       
        public InArgument<String> ServerPrompt { get; set; }
        public String ServerPrompt_DisplayArg { get; set; }
        public InArgument<Object> ServerPrompt_Item { get; set; }
        public String ServerPrompt_ItemProp { get; set; }      
        /// <summary>
        /// RequiredArgument makes validation fail if this is left unbound; the constructor binds a
        /// default so a newly added activity passes.
        /// </summary>
        [RequiredArgument]
        public InArgument<String> SendUserNameOrPwdOrBothOrNone { get; set; }
        public OutArgument<String> TelnetConnectionClient { get; set; }
        public OutArgument<String> IsConnected { get; set; }
        public OutArgument<String> IsConnectionAvailable { get; set; }
        public OutArgument<String> ReceiveBufferSize { get; set; }
        public OutArgument<String> SendBufferSize { get; set; }
        public OutArgument<String> ReceiveTimeout { get; set; }
        public OutArgument<String> SendTimeout { get; set; }
        public OutArgument<String> TelnetOutput { get; set; }

        public TelnetOpenSession()
        {
            DisplayName = Activity_ResourceText.TelnetOpenSession_DisplayName;
            // The assignment wraps the string in a literal InArgument, so "UserNameandPassword" is
            // the mode unless the designer changes it.
            SendUserNameOrPwdOrBothOrNone = "UserNameandPassword";
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // The base call comes first so its argument registration runs before the two checks
            // below use the same metadata.
            base.CacheMetadata(metadata);

            #region Argument Value Cache
            // Host is checked through its designer display text, not the argument value, while the
            // port check below receives both the display text and the argument.
            ValidateRequiredString(metadata, Activity_ResourceText.TelnetOpenSession_IP_HostNameOrIP_Label, HostNameOrIP_DisplayArg);
            ValidateRequiredNumber(metadata, Activity_ResourceText.TelnetOpenSession_IP_PortNumber_Label, PortNumber_DisplayArg, PortNumber);
            #endregion                    
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> scriptParams = new List<ScriptArgument>();
            // m_dicRunParameters belongs to the base class; clearing it before the first
            // AddLinkedOjbect call keeps entries from a previous run of this activity object out
            // of this one.
            m_dicRunParameters.Clear();
            scriptParams.Add(new ScriptArgument("HostNameOrIP", HostNameOrIP_ItemProp , typeof(String), HostNameOrIP.Get(context), HostNameOrIP.Direction.ToString(), true));
            AddLinkedOjbect("HostNameOrIP", HostNameOrIP_Item.Get(context));
            scriptParams.Add(new ScriptArgument("UserName", UserName_ItemProp, typeof(String), UserName.Get(context), UserName.Direction.ToString(), true));
            AddLinkedOjbect("UserName", UserName_Item.Get(context));
            // The password is decrypted with EncryptUtil.Decrypt before it enters the list, and
            // like AssemblyName below it carries a trailing false flag the other inputs lack.
            scriptParams.Add(new ScriptArgument("Password", Password_ItemProp, typeof(Password), EncryptUtil.Decrypt(Password.Get(context)), Password.Direction.ToString(), true, false));
            AddLinkedOjbect("Password", Password_Item.Get(context));
            scriptParams.Add(new ScriptArgument("PortNumber", PortNumber_ItemProp, typeof(double), PortNumber.Get(context), PortNumber.Direction.ToString(), true));
            AddLinkedOjbect("PortNumber", PortNumber_Item.Get(context));
            // The three prompt arguments are strings and are declared here with typeof(String);
            // any change must keep them matching what the script expects.
            scriptParams.Add(new ScriptArgument("LoginPrompt", LoginPrompt_ItemProp, typeof(String), LoginPrompt.Get(context), LoginPrompt.Direction.ToString(), true));
            AddLinkedOjbect("LoginPrompt", LoginPrompt_Item.Get(context));
            scriptParams.Add(new ScriptArgument("PasswordPrompt", PasswordPrompt_ItemProp, typeof(String), PasswordPrompt.Get(context), PasswordPrompt.Direction.ToString(), true));
            AddLinkedOjbect("PasswordPrompt", PasswordPrompt_Item.Get(context));
            scriptParams.Add(new ScriptArgument("ServerPrompt", ServerPrompt_ItemProp, typeof(String), ServerPrompt.Get(context), ServerPrompt.Direction.ToString(), true));
            AddLinkedOjbect("ServerPrompt", ServerPrompt_Item.Get(context));
            // The mode has no _Item or _ItemProp members, so it uses the shorter constructor and
            // gets no AddLinkedOjbect call.
            scriptParams.Add(new ScriptArgument("SendUserNameOrPwdOrBothOrNone", typeof(String), SendUserNameOrPwdOrBothOrNone.Get(context), SendUserNameOrPwdOrBothOrNone.Direction.ToString(), true));
            // AssemblyName is an inherited argument read from the same context and is passed as a
            // plain string with no linked item.
            scriptParams.Add(new ScriptArgument("AssemblyName", typeof(string), AssemblyName.Get(context), AssemblyName.Direction.ToString(), true, false));
            // Output entries take the context and the OutArgument object itself instead of a value
            // read now.
            scriptParams.Add(new ScriptArgument("TelnetConnectionClient", typeof(String), context, TelnetConnectionClient));
            scriptParams.Add(new ScriptArgument("IsConnected", typeof(String), context, IsConnected));
            scriptParams.Add(new ScriptArgument("IsConnectionAvailable", typeof(String), context, IsConnectionAvailable));
            scriptParams.Add(new ScriptArgument("ReceiveBufferSize", typeof(String), context, ReceiveBufferSize));
            scriptParams.Add(new ScriptArgument("SendBufferSize", typeof(String), context, SendBufferSize));
            scriptParams.Add(new ScriptArgument("ReceiveTimeout", typeof(String), context, ReceiveTimeout));
            scriptParams.Add(new ScriptArgument("SendTimeout", typeof(String), context, SendTimeout));
            scriptParams.Add(new ScriptArgument("TelnetOutput", typeof(String), context, TelnetOutput));
            // Result goes last and is typed int, unlike the string outputs.
            scriptParams.Add(new ScriptArgument("Result", typeof(int), context, this.Result));

            ExecuteDebug(scriptParams);
        }
    }

    #endregion
}
