/*
 * Workflow activity that gathers an enable password and an optional enable command name, decrypts
 * the password, and passes both to the inherited ExecuteDebug together with three outputs: a host
 * name hash, SSHOutput and Result. CacheMetadata checks only the password's display text, and the
 * override command is not validated here.
 */
using GVCommon;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;

namespace PolicyExecutor
{
    public sealed class EnableCisco : ScriptActivity
    {
        [Description("The password used to enable.")]
        public InArgument<Password> EnablePassword { get; set; }
        /// <summary>
        /// Display text of the password binding; this, not the argument's value, is what
        /// CacheMetadata hands to ValidateRequiredString.
        /// </summary>
        public string EnablePassword_DisplayArg { get; set; }
        public InArgument<object> EnablePassword_Item { get; set; }
        public string EnablePassword_ItemProp { get; set; }

        [Description("The command to use to Enable. Leave empty for the standard enable command.")]
        public InArgument<string> EnableCommandNameOverride { get; set; }
        public string EnableCommandNameOverride_DisplayArg { get; set; }
        public InArgument<object> EnableCommandNameOverride_Item { get; set; }
        public string EnableCommandNameOverride_ItemProp { get; set; }

        public OutArgument<string> SSHOutput { get; set; }
        /// <summary>
        /// Exposed to the script under the name HostNameHash, not under the property name with
        /// underscores.
        /// </summary>
        public OutArgument<string> Host_Name_Hash { get; set; }

        public EnableCisco()
		{	
			DisplayName = GVCommon.Activity_ResourceText.EnableCisco_DisplayName;
		}
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.EnableCisco_IP_EnablePassword_Label, EnablePassword_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            // List of all activity's parameters/variables which should be handled for Debug Execute
            var scriptArguments = new List<ScriptArgument>();

            m_dicRunParameters.Clear();

            // Get value from EncrytedString input and set IP back
            scriptArguments.Add(new ScriptArgument("EnablePassword", EnablePassword_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)EnablePassword.Get(context)), EnablePassword.Direction.ToString(), true, false));
            // The password entry added just above holds the decrypted text; the cast to string
            // before Decrypt relies on a conversion defined on the Password type. The object bound
            // to EnablePassword_Item is then registered under the same key.
            AddLinkedOjbect("EnablePassword", EnablePassword_Item.Get(context));
            // The override is passed through here without any check on its value, empty included.
            scriptArguments.Add(new ScriptArgument("EnableCommandNameOverride", EnableCommandNameOverride_ItemProp, typeof(string), EnableCommandNameOverride.Get(context), EnableCommandNameOverride.Direction.ToString(), true));
            AddLinkedOjbect("EnableCommandNameOverride", EnableCommandNameOverride_Item.Get(context));

            // The output property is a string and the argument is declared string.
            scriptArguments.Add(new ScriptArgument("HostNameHash", typeof(string), context, Host_Name_Hash, false));
            scriptArguments.Add(new ScriptArgument("SSHOutput", typeof(string), context, SSHOutput, false));
            scriptArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));

            // Execute method
            ExecuteDebug(scriptArguments);
        }
    }
}
