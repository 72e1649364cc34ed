/*
 * Runs a script that sets the account a service runs under. Service is always checked at design
 * time. User and Password are checked only when the AccountType expression reads "User Account".
 * Execute clears the shared run parameters and adds the service, account type, user and decrypted
 * password, each input with a linked object except AccountType. It then adds Result and calls
 * ExecuteDebug.
 */
using System;
using System.Collections.Generic;
using System.Activities;
using System.ComponentModel;
using System.Windows.Markup;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.Services;
using System.Management.Automation;
using System.Transactions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Converters;
using PolicyExecutionEngine;
using GVCommon;
using ICSharpCode.SharpZipLib.Zip;
using log4net;

namespace PolicyExecutor
{
    public sealed class SetServiceCredentials : ScriptActivity
    {
        public SetServiceCredentials()
        {
            this.DisplayName = GVCommon.Activity_ResourceText.SetServiceCredentials_DisplayName;
        }

        public InArgument<string> Service { get; set; }

        public string Service_DisplayArg { get; set; }
        public InArgument<object> Service_Item { get; set; }
        public string Service_ItemProp { get; set; }

        /// <summary>
        /// Must be bound, and its expression text also decides in CacheMetadata which other inputs
        /// need display text.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> AccountType { get; set; }

        public InArgument<string> User { get; set; }

        public string User_DisplayArg { get; set; }
        public InArgument<object> User_Item { get; set; }
        public string User_ItemProp { get; set; }

        public InArgument<Password> Password { get; set; }

        public string Password_DisplayArg { get; set; }
        public InArgument<object> Password_Item { get; set; }
        public string Password_ItemProp { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.SetServiceCredentials_IP_Service_Label, Service_DisplayArg);

            // Compared case-insensitively with the ToString of the argument's expression. If
            // AccountType is bound to "user account", the User and Password checks run. If it is
            // unbound or has any other text, only Service is checked.
            if (this.AccountType != null && this.AccountType.Expression != null && this.AccountType.Expression.ToString().Equals("User Account", StringComparison.OrdinalIgnoreCase))
            {
                ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.SetServiceCredentials_IP_User_Label, User_DisplayArg);
                ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.SetServiceCredentials_IP_Password_Label, Password_DisplayArg);
            }
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> arguments = new List<ScriptArgument>();
            // Emptied first so the three linked objects added below are the only ones for this
            // run.
            m_dicRunParameters.Clear();

            arguments.Add(new ScriptArgument("Service", Service_ItemProp, typeof(string), this.Service.Get(context), this.Service.Direction.ToString(), true));
            AddLinkedOjbect("Service", Service_Item.Get(context));
            // AccountType carries its value only, with no item property or linked object.
            arguments.Add(new ScriptArgument("AccountType", typeof(string), this.AccountType.Get(context), this.AccountType.Direction.ToString(), true));
            arguments.Add(new ScriptArgument("User", User_ItemProp, typeof(string), this.User.Get(context), this.User.Direction.ToString(), true));
            AddLinkedOjbect("User", User_Item.Get(context));
            // The stored Password goes through the implicit string conversion and
            // EncryptUtil.Decrypt, so the argument carries the decrypted result, with an extra
            // false flag.
            arguments.Add(new ScriptArgument("Password", Password_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)this.Password.Get(context)), this.Password.Direction.ToString(), true, false));
            AddLinkedOjbect("Password", Password_Item.Get(context));
            arguments.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            ExecuteDebug(arguments);
        }
    }
}
