/*
 * Workflow activity that takes admin credentials and a group name and asks the inherited script
 * runner for the group's members. The members come back through GrpMembers and GrpMembersRowCount,
 * alongside the usual result outputs. CacheMetadata requires all three inputs by checking their
 * _DisplayArg text. Execute clears the per-instance run dictionary, adds each input and its linked
 * _Item object, binds the five declared outputs and the inherited Result, and hands the list to
 * Execute64bit.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Collections.Generic;

using GVCommon;

namespace PolicyExecutor
{
    public sealed class Office365DistributionGroupGetMembers : ScriptActivity
    {
        #region InArguments

        [Description("")]
        public InArgument<string> SOffice365AdminUsername { get; set; }
        public string SOffice365AdminUsername_DisplayArg { get; set; }
        public InArgument<Object> SOffice365AdminUsername_Item { get; set; }
        public string SOffice365AdminUsername_ItemProp { get; set; }

        /// <summary>
        /// Expected to hold an encrypted string; Execute decrypts it before it is passed on.
        /// </summary>
        [Description("")]
        public InArgument<Password> SOffice365AdminPassword { get; set; }
        public string SOffice365AdminPassword_DisplayArg { get; set; }
        public InArgument<Object> SOffice365AdminPassword_Item { get; set; }
        public string SOffice365AdminPassword_ItemProp { get; set; }

        [Description("")]
        public InArgument<string> GroupName { get; set; }
        public string GroupName_DisplayArg { get; set; }
        public InArgument<Object> GroupName_Item { get; set; }
        public string GroupName_ItemProp { get; set; }


        #endregion


        #region OutArguments

        /// <summary>
        /// Bound in Execute as an IEnumerable&lt;Object&gt;; this class never reads or fills it
        /// itself.
        /// </summary>
        [Description("")]
        public OutArgument<IEnumerable<Object>> GrpMembers { get; set; }

        /// <summary>
        /// Declared as Int32 and bound with the matching typeof(Int32), separately from GrpMembers,
        /// so the count does not have to be computed from the collection here.
        /// </summary>
        [Description("")]
        public OutArgument<Int32> GrpMembersRowCount { get; set; }

        [Description("")]
        public OutArgument<string> ResultString { get; set; }

        [Description("")]
        public OutArgument<string> OutPut_64 { get; set; }

        [Description("")]
        public OutArgument<IEnumerable<Object>> Results_x64 { get; set; }


        #endregion

        #region Constructor

        public Office365DistributionGroupGetMembers()
        {
            this.DisplayName = Activity_ResourceText.Office365DistributionGroupGetMembers_DisplayName;
        }
        #endregion

        #region CacheMetadata
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {

            // Input fields validation
            base.CacheMetadata(metadata);
            // All three inputs are required here, and this class has no inputs beyond them.
            base.ValidateRequiredString(metadata, Activity_ResourceText.Office365DistributionGroupGetMembers_IP_SOffice365AdminUsername_Label, this.SOffice365AdminUsername_DisplayArg);
            base.ValidateRequiredString(metadata, Activity_ResourceText.Office365DistributionGroupGetMembers_IP_SOffice365AdminPassword_Label, this.SOffice365AdminPassword_DisplayArg);
            base.ValidateRequiredString(metadata, Activity_ResourceText.Office365DistributionGroupGetMembers_IP_GroupName_Label, this.GroupName_DisplayArg);

        }
        #endregion

        #region Execute
        protected override void Execute(NativeActivityContext context)
        {

            var parameters = new List<ScriptArgument>();
            // The dictionary lives on the activity object across runs, so it is reset before this
            // run's linked objects are added.
            this.m_dicRunParameters.Clear();

            parameters.Add(new ScriptArgument("SOffice365AdminUsername", this.SOffice365AdminUsername_ItemProp, typeof(string), this.SOffice365AdminUsername.Get(context), this.SOffice365AdminUsername.Direction.ToString(), true));
            this.AddLinkedOjbect("SOffice365AdminUsername", this.SOffice365AdminUsername_Item.Get(context));
            // The cast to string uses Password's conversion, and Decrypt supplies the plain value;
            // this constructor call carries an extra false argument that the string inputs lack.
            parameters.Add(new ScriptArgument("SOffice365AdminPassword", this.SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)this.SOffice365AdminPassword.Get(context)), this.SOffice365AdminPassword.Direction.ToString(), true, false));
            this.AddLinkedOjbect("SOffice365AdminPassword", this.SOffice365AdminPassword_Item.Get(context));
            parameters.Add(new ScriptArgument("GroupName", this.GroupName_ItemProp, typeof(string), this.GroupName.Get(context), this.GroupName.Direction.ToString(), true));
            this.AddLinkedOjbect("GroupName", this.GroupName_Item.Get(context));
            // Each output is bound with the context and flagged false, the opposite flag to the
            // inputs above.
            parameters.Add(new ScriptArgument("GrpMembers", typeof(IEnumerable<Object>), context, this.GrpMembers, false));
            parameters.Add(new ScriptArgument("GrpMembersRowCount", typeof(Int32), context, this.GrpMembersRowCount, false));
            parameters.Add(new ScriptArgument("ResultString", typeof(string), context, this.ResultString, false));
            parameters.Add(new ScriptArgument("OutPut_64", typeof(string), context, this.OutPut_64, false));
            parameters.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<Object>), context, this.Results_x64, false));
            // Result is inherited from ScriptActivity, which is why it has no declaration in this
            // class.
            parameters.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));
            // One call runs everything: the list, RunspaceType.rtNone and OutputType.Xml.
            Execute64bit(parameters, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
        #endregion

    }
}
