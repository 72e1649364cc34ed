/*
 * Sends Office 365 admin credentials, two mailbox addresses and a permission type to a script run
 * by the ScriptActivity base class. The argument names point to giving one user access to another
 * mailbox. Each text input can be a direct value or an object in its _Item member, with the
 * property name in _ItemProp. CacheMetadata checks the designer's display strings. Execute then
 * reads the bound values into an ordered ScriptArgument list, records the linked items and starts
 * a 64-bit run with XML output. The output arguments and the inherited Result are wired to that
 * run.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using GVCommon;

namespace PolicyExecutor
{
    /// <summary>
    /// Each text input comes as four members: the InArgument value, a _DisplayArg string that only
    /// CacheMetadata reads, an _Item object and an _ItemProp property name. The admin password is
    /// held as a Password and is decrypted only inside Execute.
    /// </summary>
    public sealed class UserAddPermissionstoothermailbox : ScriptActivity
    {
        public InArgument<string> SOffice365AdminUsername { get; set; }
        public string SOffice365AdminUsername_DisplayArg { get; set; }
        public InArgument<object> SOffice365AdminUsername_Item { get; set; }
        public string SOffice365AdminUsername_ItemProp { get; set; }
        public InArgument<Password> SOffice365AdminPassword { get; set; }
        public string SOffice365AdminPassword_DisplayArg { get; set; }
        public InArgument<object> SOffice365AdminPassword_Item { get; set; }
        public string SOffice365AdminPassword_ItemProp { get; set; }
        /// <summary>
        /// Unlike the other inputs, PermissionType has no display, item or property companions. The
        /// RequiredArgument attribute, not a ValidateRequiredString call, is what makes leaving it
        /// unbound a validation error.
        /// </summary>
        [RequiredArgument]
        public InArgument<string> PermissionType { get; set; }

        public InArgument<string> EmailOfMailbox { get; set; }
        public string EmailOfMailbox_DisplayArg { get; set; }
        public InArgument<object> EmailOfMailbox_Item { get; set; }
        public string EmailOfMailbox_ItemProp { get; set; }
        public InArgument<string> EmailOfUserWhoNeedsAccess { get; set; }
        public string EmailOfUserWhoNeedsAccess_DisplayArg { get; set; }
        public InArgument<object> EmailOfUserWhoNeedsAccess_Item { get; set; }
        public string EmailOfUserWhoNeedsAccess_ItemProp { get; set; }
        /// <summary>
        /// The three outputs are handed to the run as argument objects together with the context,
        /// not as values read at the start.
        /// </summary>
        public OutArgument<string> OutPut_64 { get; set; }
        public OutArgument<string> ResultString { get; set; }
        public OutArgument<IEnumerable<Object>> Results_x64 { get; set; }

        public UserAddPermissionstoothermailbox()
        {
            this.DisplayName = Activity_ResourceText.UserAddPermissionstoothermailbox_DisplayName;
            // Assigning a string uses the implicit conversion to InArgument<string>, so a newly
            // placed activity asks for FullAccess until the designer binds another value.
            PermissionType = "FullAccess";
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // The base call registers the public arguments and enforces RequiredArgument. The four
            // checks after it are given the _DisplayArg strings set in the designer, not the
            // runtime InArgument values.
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, Activity_ResourceText.UserAddPermissionstoothermailbox_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserAddPermissionstoothermailbox_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserAddPermissionstoothermailbox_IP_EmailOfMailbox_Label, EmailOfMailbox_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.UserAddPermissionstoothermailbox_IP_EmailOfUserWhoNeedsAccess_Label, EmailOfUserWhoNeedsAccess_DisplayArg);
        }
        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstParameter = new List<ScriptArgument>();
            // Cleared first so that nothing from an earlier Execute on this same activity instance
            // carries into this run.
            m_dicRunParameters.Clear();

            lstParameter.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string), SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(), true));
            AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));
            // The stored Password is decrypted just before it is added, so the list holds the
            // plain value. The trailing false is an extra flag that only the password arguments
            // pass.
            lstParameter.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt(SOffice365AdminPassword.Get(context)), SOffice365AdminPassword.Direction.ToString(), true, false));
            AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));
            // Added with no item property and no AddLinkedOjbect call, because PermissionType has
            // no _Item companion.
            lstParameter.Add(new ScriptArgument("PermissionType", typeof(string), PermissionType.Get(context), PermissionType.Direction.ToString(), true));

            lstParameter.Add(new ScriptArgument("EmailOfMailbox", EmailOfMailbox_ItemProp, typeof(string), EmailOfMailbox.Get(context), EmailOfMailbox.Direction.ToString(), true));
            AddLinkedOjbect("EmailOfMailbox", EmailOfMailbox_Item.Get(context));
            lstParameter.Add(new ScriptArgument("EmailOfUserWhoNeedsAccess", EmailOfUserWhoNeedsAccess_ItemProp, typeof(string), EmailOfUserWhoNeedsAccess.Get(context), EmailOfUserWhoNeedsAccess.Direction.ToString(), true));
            AddLinkedOjbect("EmailOfUserWhoNeedsAccess", EmailOfUserWhoNeedsAccess_Item.Get(context));

            // Output entries use the overload that takes the context and the OutArgument itself,
            // with false as the last flag instead of true.
            lstParameter.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            lstParameter.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
            lstParameter.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<Object>), context, Results_x64, false));
            // Result is inherited rather than declared in this class, and the script sees it as
            // Int32.
            lstParameter.Add(new ScriptArgument("Result", typeof(Int32), context, Result, false));

            // The arguments reach the run in the order they were added above. No runspace type is
            // requested, and output is asked for as XML.
            Execute64bit(lstParameter, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
    }
}
