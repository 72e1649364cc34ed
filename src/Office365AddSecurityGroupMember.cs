/*
 * Workflow activity that gathers four inputs (admin username, encrypted admin password, group name
 * and email address) and hands them to the script runner it inherits from ScriptActivity. Workflow
 * Foundation calls CacheMetadata before any run; there each input's _DisplayArg text is checked as
 * a required field. Execute then builds one ScriptArgument list in a fixed order: the four inputs,
 * then the output bindings. It passes that list to Execute64bit in a single call.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using GVCommon;

namespace PolicyExecutor
{ 
    public sealed class Office365AddSecurityGroupMember : ScriptActivity
    {
        #region InArguments

        /// <summary>
        /// Each input is a group of four members: the InArgument carries the run-time value,
        /// _DisplayArg is the text CacheMetadata checks, _Item goes to AddLinkedOjbect under the
        /// same key, and _ItemProp rides along inside the ScriptArgument.
        /// </summary>
        [Description("")]
        public InArgument<string> SOffice365AdminUsername { get; set; }
        public string SOffice365AdminUsername_DisplayArg { get; set; }
        public InArgument<Object> SOffice365AdminUsername_Item { get; set; }
        public string SOffice365AdminUsername_ItemProp { get; set; }

        /// <summary>
        /// Declared as Password, but Execute casts it to string and decrypts it, so the bound value
        /// is expected in encrypted form.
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

        [Description("")]
        public InArgument<string> SEmailAddress { get; set; }
        public string SEmailAddress_DisplayArg { get; set; }
        public InArgument<Object> SEmailAddress_Item { get; set; }
        public string SEmailAddress_ItemProp { get; set; }

        #endregion


        #region OutArguments

        /// <summary>
        /// Outputs are never read in this class; Execute binds each one, with the context, into a
        /// ScriptArgument flagged false, where the inputs are flagged true.
        /// </summary>
        [Description("")]
        public OutArgument<string> OutPut_64 { get; set; }

        [Description("")]
        public OutArgument<string> ResultString { get; set; }

        [Description("")]
        public OutArgument<IEnumerable<Object>> Results_x64 { get; set; }

        #endregion


        #region Constructor

        public Office365AddSecurityGroupMember()
        {
            // No input gets a default value here, so all four stay unbound until the workflow
            // designer sets them.
            this.DisplayName = Activity_ResourceText.Office365AddSecurityGroupMember_DisplayName;
        }

        #endregion


        #region CacheMetadata

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // The base call comes before the checks; each check gets the resource label that names
            // the field plus the _DisplayArg text under test.
            base.CacheMetadata(metadata);

            ValidateRequiredString(metadata, Activity_ResourceText.Office365AddSecurityGroupMember_IP_SOffice365AdminUsername_Label, this.SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.Office365AddSecurityGroupMember_IP_SOffice365AdminPassword_Label, this.SOffice365AdminPassword_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.Office365AddSecurityGroupMember_IP_GroupName_Label, this.GroupName_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.Office365AddSecurityGroupMember_IP_SEmailAddress_Label, this.SEmailAddress_DisplayArg);
        }

        #endregion


        #region Execute

        protected override void Execute(NativeActivityContext context)
        {
            var parameters = new List<ScriptArgument>();
            // The dictionary is a field on the activity object, which outlives a single Execute
            // call, so it is emptied before this run adds anything.
            this.m_dicRunParameters.Clear();

            parameters.Add(new ScriptArgument("SOffice365AdminUsername", this.SOffice365AdminUsername_ItemProp, typeof(string), this.SOffice365AdminUsername.Get(context), this.SOffice365AdminUsername.Direction.ToString(), true));
            this.AddLinkedOjbect("SOffice365AdminUsername", this.SOffice365AdminUsername_Item.Get(context));
            // The cast relies on Password converting to string, and EncryptUtil.Decrypt yields the
            // plain value that goes into the list. The declared type stays Password, and this call
            // passes one more false argument than the plain string inputs do.
            parameters.Add(new ScriptArgument("SOffice365AdminPassword", this.SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)this.SOffice365AdminPassword.Get(context)), this.SOffice365AdminPassword.Direction.ToString(), true, false));
            this.AddLinkedOjbect("SOffice365AdminPassword", this.SOffice365AdminPassword_Item.Get(context));
            parameters.Add(new ScriptArgument("GroupName", this.GroupName_ItemProp, typeof(string), this.GroupName.Get(context), this.GroupName.Direction.ToString(), true));
            this.AddLinkedOjbect("GroupName", this.GroupName_Item.Get(context));
            parameters.Add(new ScriptArgument("SEmailAddress", this.SEmailAddress_ItemProp, typeof(string), this.SEmailAddress.Get(context), this.SEmailAddress.Direction.ToString(), true));
            this.AddLinkedOjbect("SEmailAddress", this.SEmailAddress_Item.Get(context));
            parameters.Add(new ScriptArgument("OutPut_64", typeof(string), context, this.OutPut_64, false));
            parameters.Add(new ScriptArgument("ResultString", typeof(string), context, this.ResultString, false));
            // Result is not declared in this class, so it comes from ScriptActivity; it is bound
            // like the declared outputs, as an Int32.
            parameters.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));
            parameters.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<Object>), context, this.Results_x64, false));

            // Execute64bit receives every argument at once, with RunspaceType.rtNone and
            // OutputType.Xml; this method returns nothing of its own.
            Execute64bit(parameters, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }

        #endregion

    }
}
