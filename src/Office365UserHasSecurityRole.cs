/*
 * Checks through a script whether a user holds a given role. Execute reads the admin credentials,
 * a role name and an address, each with its linked item object, and binds Conditional, OutPut_64,
 * ResultString, the inherited Result and Results_x64 as outputs. The full list goes to
 * Execute64bit with no runspace type and XML output. CacheMetadata requires all four inputs,
 * validating the address before the role, which is the reverse of the order in which Execute adds
 * them.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class Office365UserHasSecurityRole : ScriptActivity
    {
        public InArgument<string> SOffice365AdminUsername { get; set; }
        public string SOffice365AdminUsername_DisplayArg { get; set; }
        public InArgument<Object> SOffice365AdminUsername_Item { get; set; }
        public string SOffice365AdminUsername_ItemProp { get; set; }
        public InArgument<Password> SOffice365AdminPassword { get; set; }
        public string SOffice365AdminPassword_DisplayArg { get; set; }
        public InArgument<Object> SOffice365AdminPassword_Item { get; set; }
        public string SOffice365AdminPassword_ItemProp { get; set; }
        /// <summary>
        /// The role to test; it follows the same four-property pattern as the other inputs.
        /// </summary>
        public InArgument<string> RoleName { get; set; }
        public string RoleName_DisplayArg { get; set; }
        public InArgument<Object> RoleName_Item { get; set; }
        public string RoleName_ItemProp { get; set; }
        public InArgument<string> EmailAddress { get; set; }
        public string EmailAddress_DisplayArg { get; set; }
        public InArgument<Object> EmailAddress_Item { get; set; }
        public string EmailAddress_ItemProp { get; set; }
        
        /// <summary>
        /// Reported as a string, so workflows branch on its text.
        /// </summary>
        public OutArgument<string> Conditional { get; set; }

        public OutArgument<string> OutPut_64 { get; set; }

        public OutArgument<string> ResultString { get; set; }

        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }
    
        public Office365UserHasSecurityRole()
        {
            DisplayName = Activity_ResourceText.Office365UserHasSecurityRole_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.Office365UserHasSecurityRole_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.Office365UserHasSecurityRole_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.Office365UserHasSecurityRole_IP_EmailAddress_Label, EmailAddress_DisplayArg);
            // The role is checked after the address here, while Execute adds RoleName first; the
            // two orders are independent.
            ValidateRequiredString(metadata, Activity_ResourceText.Office365UserHasSecurityRole_IP_RoleName_Label, RoleName_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> argList = new List<ScriptArgument>();
            // Cleared at the start of each run, since this state lives on the activity instance
            // across executions.
            m_dicRunParameters.Clear();

            argList.Add(new ScriptArgument("SOffice365AdminUsername", this.SOffice365AdminUsername_ItemProp, typeof(string), this.SOffice365AdminUsername.Get(context), this.SOffice365AdminUsername.Direction.ToString(), true));
            AddLinkedOjbect("SOffice365AdminUsername", this.SOffice365AdminUsername_Item.Get(context));
            // The stored password is cast to string and decrypted before it reaches the
            // ScriptArgument, and this entry passes an extra trailing false.
            argList.Add(new ScriptArgument("SOffice365AdminPassword", this.SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)this.SOffice365AdminPassword.Get(context)), this.SOffice365AdminPassword.Direction.ToString(), true, false));
            AddLinkedOjbect("SOffice365AdminPassword", this.SOffice365AdminPassword_Item.Get(context));
            // Unlike the other non-password inputs, RoleName passes false as its final
            // ScriptArgument flag, where the rest pass true.
            argList.Add(new ScriptArgument("RoleName", this.RoleName_ItemProp, typeof(string), this.RoleName.Get(context), this.RoleName.Direction.ToString(), false));
            AddLinkedOjbect("RoleName", this.RoleName_Item.Get(context));
            // Named EmailAddress with a capital A, and that string keys both its ScriptArgument
            // and its linked item.
            argList.Add(new ScriptArgument("EmailAddress", this.EmailAddress_ItemProp, typeof(string), this.EmailAddress.Get(context), this.EmailAddress.Direction.ToString(), true));
            AddLinkedOjbect("EmailAddress", this.EmailAddress_Item.Get(context));
            // Outputs are added as bindings with the context, starting with OutPut_64, and are
            // filled once the script has run.
            argList.Add(new ScriptArgument("OutPut_64", typeof(string), context, this.OutPut_64, false));
            argList.Add(new ScriptArgument("Conditional", typeof(string), context, this.Conditional, false));
            argList.Add(new ScriptArgument("ResultString", typeof(string), context, this.ResultString, false));
            argList.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));
            argList.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, this.Results_x64, false));

            // Called after all entries are in argList, because the list is handed over in one
            // call.
            Execute64bit(argList, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
    }
}
