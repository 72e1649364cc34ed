/*
 * Workflow activity that passes an enable password and a command-name override, each with its
 * linked item, to ExecuteDebug and collects an int Result and a TelnetOutput string. Only the
 * password is checked at validation time, and that check reads EnablePassword_DisplayArg, the
 * designer text, not the bound argument.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation;
using System.Security;
using System.Activities;
using System.Activities.Statements;
using System.ComponentModel;
using GVCommon;
using CloudSAAS.Shared.Model;

namespace PolicyExecutor
{
    #region Telnet Enable Cisco
    public sealed class TelnetEnableCisco : ScriptActivity
    {
        /// <summary>
        /// Each input is a group of four members: the argument, its display text, a linked item
        /// object and an item property name.
        /// </summary>
        public InArgument<Password> EnablePassword { get; set; }
        public String EnablePassword_DisplayArg { get; set; }
        public InArgument<Object> EnablePassword_Item { get; set; }
        public String EnablePassword_ItemProp { get; set; } 
      
        public InArgument<String> EnableCommandNameOverride { get; set; }
        public String EnableCommandNameOverride_DisplayArg { get; set; }
        public InArgument<Object> EnableCommandNameOverride_Item { get; set; }
        public String EnableCommandNameOverride_ItemProp { get; set; }
        public OutArgument<String> TelnetOutput { get; set; }

        public TelnetEnableCisco()
        {
            DisplayName = Activity_ResourceText.TelnetEnableCisco_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            #region Argument Value Cache
            ValidateRequiredString(metadata, Activity_ResourceText.TelnetEnableCisco_IP_EnablePassword_Label, EnablePassword_DisplayArg);
            #endregion
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> scriptParams = new List<ScriptArgument>();
            // m_dicRunParameters comes from the base class; clearing it first drops entries from
            // an earlier run of this activity object before AddLinkedOjbect is called.
            m_dicRunParameters.Clear();

            // The password is read from the context and passed through EncryptUtil.Decrypt, so the
            // entry holds the decrypted value; it also carries a trailing false flag the string
            // entries lack.
            scriptParams.Add(new ScriptArgument("EnablePassword", EnablePassword_ItemProp, typeof(Password), EncryptUtil.Decrypt(EnablePassword.Get(context)), EnablePassword.Direction.ToString(), true, false));
            AddLinkedOjbect("EnablePassword", EnablePassword_Item.Get(context));
            scriptParams.Add(new ScriptArgument("EnableCommandNameOverride", EnableCommandNameOverride_ItemProp, typeof(String), EnableCommandNameOverride.Get(context), EnableCommandNameOverride.Direction.ToString(), true));
            AddLinkedOjbect("EnableCommandNameOverride", EnableCommandNameOverride_Item.Get(context));
            scriptParams.Add(new ScriptArgument("Result", typeof(int), context, this.Result));
            scriptParams.Add(new ScriptArgument("TelnetOutput", typeof(String), context, TelnetOutput));                   
           
            ExecuteDebug(scriptParams);
        }
    }
    #endregion
}
