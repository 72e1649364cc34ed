/*
 * Checks through the script engine whether an address belongs to a distribution group. Execute
 * collects the admin credentials, a group name and an email address, and registers each one's
 * linked item object under the same name. It then appends output bindings for Conditional,
 * ResultString, OutPut_64, Results_x64 and the inherited Result, and calls Execute64bit with no
 * runspace type and XML output. CacheMetadata passes the _DisplayArg of all four inputs to
 * ValidateRequiredString, not just the credentials.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class Office365DistributionGroupIsUserMember : ScriptActivity
    {
        /// <summary>
        /// Each input keeps a value argument, a _DisplayArg string for validation, an _Item object
        /// for AddLinkedOjbect and an _ItemProp string for the ScriptArgument; all four inputs here
        /// follow that pattern.
        /// </summary>
        public InArgument<string> SOffice365AdminUsername { get; set; }
        public string SOffice365AdminUsername_DisplayArg { get; set; }
        public InArgument<Object> SOffice365AdminUsername_Item { get; set; }
        public string SOffice365AdminUsername_ItemProp { get; set; }
        public InArgument<Password> SOffice365AdminPassword { get; set; }
        public string SOffice365AdminPassword_DisplayArg { get; set; }
        public InArgument<Object> SOffice365AdminPassword_Item { get; set; }
        public string SOffice365AdminPassword_ItemProp { get; set; }
        public InArgument<string> GroupName { get; set; }
        public string GroupName_DisplayArg { get; set; }
        public InArgument<Object> GroupName_Item { get; set; }
        public string GroupName_ItemProp { get; set; }
        /// <summary>
        /// The address whose membership is checked; its script name is EmailAddress with a capital
        /// A, unlike the Emailaddress spelling used by the security group activities.
        /// </summary>
        public InArgument<string> EmailAddress { get; set; }
        public string EmailAddress_DisplayArg { get; set; }
        public InArgument<Object> EmailAddress_Item { get; set; }
        public string EmailAddress_ItemProp { get; set; }
        
        /// <summary>
        /// A string output rather than a bool, so any condition the script reports reaches the
        /// workflow as text.
        /// </summary>
        public OutArgument<string> Conditional { get; set; }

        public OutArgument<string> ResultString { get; set; }

        public OutArgument<string> OutPut_64 { get; set; }

        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }
    
        public Office365DistributionGroupIsUserMember()
        {
            DisplayName = Activity_ResourceText.Office365DistributionGroupIsUserMember_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.Office365DistributionGroupIsUserMember_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.Office365DistributionGroupIsUserMember_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
            // Unlike the group information activity, GroupName is validated here as well, because
            // a membership check needs a specific group.
            ValidateRequiredString(metadata, Activity_ResourceText.Office365DistributionGroupIsUserMember_IP_GroupName_Label, GroupName_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.Office365DistributionGroupIsUserMember_IP_EmailAddress_Label, EmailAddress_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> argList = new List<ScriptArgument>();
            // Cleared before any argument is built, so parameters left over from a previous
            // execution of this same activity instance do not leak into this one.
            m_dicRunParameters.Clear();

            argList.Add(new ScriptArgument("SOffice365AdminUsername", this.SOffice365AdminUsername_ItemProp, typeof(string), this.SOffice365AdminUsername.Get(context), this.SOffice365AdminUsername.Direction.ToString(), true));
            AddLinkedOjbect("SOffice365AdminUsername", this.SOffice365AdminUsername_Item.Get(context));
            // Decrypts the stored password before the script sees it, and passes an extra trailing
            // false that only the password entry uses.
            argList.Add(new ScriptArgument("SOffice365AdminPassword", this.SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)this.SOffice365AdminPassword.Get(context)), this.SOffice365AdminPassword.Direction.ToString(), true, false));
            AddLinkedOjbect("SOffice365AdminPassword", this.SOffice365AdminPassword_Item.Get(context));
            argList.Add(new ScriptArgument("GroupName", this.GroupName_ItemProp, typeof(string), this.GroupName.Get(context), this.GroupName.Direction.ToString(), true));
            AddLinkedOjbect("GroupName", this.GroupName_Item.Get(context));
            // The string given to ScriptArgument and AddLinkedOjbect is the same EmailAddress
            // name, which keeps the value and its linked item under one key.
            argList.Add(new ScriptArgument("EmailAddress", this.EmailAddress_ItemProp, typeof(string), this.EmailAddress.Get(context), this.EmailAddress.Direction.ToString(), true));
            AddLinkedOjbect("EmailAddress", this.EmailAddress_Item.Get(context));
            // Outputs are passed as bindings with the context rather than as values, since they
            // are filled only after the script runs.
            argList.Add(new ScriptArgument("Conditional", typeof(string), context, this.Conditional, false));
            argList.Add(new ScriptArgument("ResultString", typeof(string), context, this.ResultString, false));
            argList.Add(new ScriptArgument("OutPut_64", typeof(string), context, this.OutPut_64, false));
            argList.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, this.Results_x64, false));
            // Result comes from the ScriptActivity base class, not from this file.
            argList.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));

            // Runs only after argList holds both inputs and outputs, because the list is passed
            // over in a single call.
            Execute64bit(argList, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
    }
}
