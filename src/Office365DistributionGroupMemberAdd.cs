/*
 * Workflow activity that adds a member, given by email address, to a named distribution group
 * through the inherited script runner. CacheMetadata requires the admin username, the admin
 * password, the email address and the group name. Execute resets the per-instance run dictionary
 * and turns each of those four into a ScriptArgument paired with an AddLinkedOjbect call for its
 * _Item. It then binds the three declared outputs and the inherited Result, and calls Execute64bit
 * once.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Collections.Generic;

using GVCommon;

namespace PolicyExecutor
{
    public sealed class Office365DistributionGroupMemberAdd : ScriptActivity
    {
        #region InArguments

        /// <summary>
        /// Each input comes as value, _DisplayArg (checked in CacheMetadata), _Item (linked in
        /// Execute under the input's own name) and _ItemProp (stored in its ScriptArgument).
        /// </summary>
        [Description("")]
        public InArgument<string> SOffice365AdminUsername { get; set; }
        public string SOffice365AdminUsername_DisplayArg { get; set; }
        public InArgument<Object> SOffice365AdminUsername_Item { get; set; }
        public string SOffice365AdminUsername_ItemProp { get; set; }

        /// <summary>
        /// Stored encrypted; only Execute turns it into plain text, right before building its
        /// argument.
        /// </summary>
        [Description("")]
        public InArgument<Password> SOffice365AdminPassword { get; set; }
        public string SOffice365AdminPassword_DisplayArg { get; set; }
        public InArgument<Object> SOffice365AdminPassword_Item { get; set; }
        public string SOffice365AdminPassword_ItemProp { get; set; }

        [Description("")]
        public InArgument<string> EmailAddress { get; set; }
        public string EmailAddress_DisplayArg { get; set; }
        public InArgument<Object> EmailAddress_Item { get; set; }
        public string EmailAddress_ItemProp { get; set; }

        [Description("")]
        public InArgument<string> GroupName { get; set; }
        public string GroupName_DisplayArg { get; set; }
        public InArgument<Object> GroupName_Item { get; set; }
        public string GroupName_ItemProp { get; set; }


        #endregion


        #region OutArguments

        /// <summary>
        /// Outputs are only bound in Execute, never read here.
        /// </summary>
        [Description("")]
        public OutArgument<string> ResultString { get; set; }

        [Description("")]
        public OutArgument<string> OutPut_64 { get; set; }

        [Description("")]
        public OutArgument<IEnumerable<Object>> Results_x64 { get; set; }


        #endregion


        #region Constructor
        public Office365DistributionGroupMemberAdd()
        {
            // The constructor sets only the display name; no input has a default.
            this.DisplayName = Activity_ResourceText.Office365DistributionGroupMemberAdd_DisplayName;
        }
        #endregion

        #region CacheMetadata
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {

            // Input fields validation
            base.CacheMetadata(metadata);
            // Every input of this activity is checked; the base call runs before the checks.
            base.ValidateRequiredString(metadata, Activity_ResourceText.Office365DistributionGroupMemberAdd_IP_SOffice365AdminUsername_Label, this.SOffice365AdminUsername_DisplayArg);
            base.ValidateRequiredString(metadata, Activity_ResourceText.Office365DistributionGroupMemberAdd_IP_SOffice365AdminPassword_Label, this.SOffice365AdminPassword_DisplayArg);
            base.ValidateRequiredString(metadata, Activity_ResourceText.Office365DistributionGroupMemberAdd_IP_EmailAddress_Label, this.EmailAddress_DisplayArg);
            base.ValidateRequiredString(metadata, Activity_ResourceText.Office365DistributionGroupMemberAdd_IP_GroupName_Label, this.GroupName_DisplayArg);

        }
        #endregion

        #region Execute
        protected override void Execute(NativeActivityContext context)
        {

            var parameters = new List<ScriptArgument>();
            // Emptied at the start of each run because the dictionary is a field on the activity
            // instance, not a local of this method.
            this.m_dicRunParameters.Clear();

            parameters.Add(new ScriptArgument("SOffice365AdminUsername", this.SOffice365AdminUsername_ItemProp, typeof(string), this.SOffice365AdminUsername.Get(context), this.SOffice365AdminUsername.Direction.ToString(), true));
            this.AddLinkedOjbect("SOffice365AdminUsername", this.SOffice365AdminUsername_Item.Get(context));
            // The Password is cast to string, then decrypted; the argument keeps Password as its
            // declared type and takes the extra trailing false.
            parameters.Add(new ScriptArgument("SOffice365AdminPassword", this.SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)this.SOffice365AdminPassword.Get(context)), this.SOffice365AdminPassword.Direction.ToString(), true, false));
            this.AddLinkedOjbect("SOffice365AdminPassword", this.SOffice365AdminPassword_Item.Get(context));
            // EmailAddress goes into the list before GroupName, and each one's linked object is
            // added right after its own ScriptArgument.
            parameters.Add(new ScriptArgument("EmailAddress", this.EmailAddress_ItemProp, typeof(string), this.EmailAddress.Get(context), this.EmailAddress.Direction.ToString(), true));
            this.AddLinkedOjbect("EmailAddress", this.EmailAddress_Item.Get(context));
            parameters.Add(new ScriptArgument("GroupName", this.GroupName_ItemProp, typeof(string), this.GroupName.Get(context), this.GroupName.Direction.ToString(), true));
            this.AddLinkedOjbect("GroupName", this.GroupName_Item.Get(context));
            parameters.Add(new ScriptArgument("OutPut_64", typeof(string), context, this.OutPut_64, false));
            parameters.Add(new ScriptArgument("ResultString", typeof(string), context, this.ResultString, false));
            // Result is not declared in this class; it is inherited and bound as an Int32.
            parameters.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));
            parameters.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<Object>), context, this.Results_x64, false));

            // Execute64bit is called with the complete list, RunspaceType.rtNone and
            // OutputType.Xml; nothing follows it in this method.
            Execute64bit(parameters, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);


        }
        #endregion

    }
}
