/*
 * Workflow activity that takes an Office 365 admin username and password and returns distribution
 * groups, a group count and several status outputs. CacheMetadata checks only the two designer
 * display strings. Execute clears the shared m_dicRunParameters dictionary and registers each
 * input's linked object. It builds one ScriptArgument per input and output in a fixed order, then
 * makes a single Execute64bit call with that list.
 */
using GVCommon;
using System;
using System.Collections.Generic;
using System.Activities;

namespace PolicyExecutor
{
    public sealed class Office365DistributionGroupListAllGroups : ScriptActivity
    {
        // Define an activity input argument of type string
        public InArgument<string> SOffice365AdminUsername { get; set; }
        /// <summary>
        /// Designer text for the username; CacheMetadata validates this string, not the value the
        /// InArgument yields at run time.
        /// </summary>
        public string SOffice365AdminUsername_DisplayArg { get; set; }
        /// <summary>
        /// Its value is handed to AddLinkedOjbect under the key "SOffice365AdminUsername", while
        /// the matching _ItemProp string goes into the ScriptArgument.
        /// </summary>
        public InArgument<Object> SOffice365AdminUsername_Item { get; set; }
        public string SOffice365AdminUsername_ItemProp { get; set; }

        // Define an activity input argument of type Password
        public InArgument<Password> SOffice365AdminPassword { get; set; }
        public string SOffice365AdminPassword_DisplayArg { get; set; }
        public InArgument<Object> SOffice365AdminPassword_Item { get; set; }
        public string SOffice365AdminPassword_ItemProp { get; set; }


        // Define the activity output arguments
        public OutArgument<IEnumerable<Object>> DistributionGroups { get; set; }
        public OutArgument<int> GroupsCount { get; set; }
        public OutArgument<string> OutPut_64 { get; set; }

        public OutArgument<string> ResultString { get; set; }

        public OutArgument<IEnumerable<Object>> Results_x64 { get; set; }

        public Office365DistributionGroupListAllGroups()
        {
            this.DisplayName = Activity_ResourceText.Office365DistributionGroupListAllGroups_DisplayName;
        }

        #region Metadata

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Validate that our required string is neither null nor empty.
            ValidateRequiredString(
            metadata,
            Activity_ResourceText.Office365DistributionGroupListAllGroups_IP_SOffice365AdminUsername_Label,
            this.SOffice365AdminUsername_DisplayArg);

            ValidateRequiredString(
            metadata,
            Activity_ResourceText.Office365DistributionGroupListAllGroups_IP_SOffice365AdminPassword_Label,
            this.SOffice365AdminPassword_DisplayArg);


        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgs = new List<ScriptArgument>();

            // Make sure all our run time parameters are clear.
            this.m_dicRunParameters.Clear();

            // Run-time Input Parameters.

            lstScriptArgs.Add(new ScriptArgument("SOffice365AdminUsername", this.SOffice365AdminUsername_ItemProp, typeof(String), this.SOffice365AdminUsername.Get(context), this.SOffice365AdminUsername.Direction.ToString(), true));
            // The key is a string literal shared with the ScriptArgument above, so renaming the
            // property leaves both keys unchanged.
            this.AddLinkedOjbect("SOffice365AdminUsername", this.SOffice365AdminUsername_Item.Get(context));

            // The stored password passes through EncryptUtil.Decrypt before it enters the list;
            // this is the only input given the extra trailing false flag.
            lstScriptArgs.Add(new ScriptArgument("SOffice365AdminPassword", this.SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt(this.SOffice365AdminPassword.Get(context)), this.SOffice365AdminPassword.Direction.ToString(), true, false));
            this.AddLinkedOjbect("SOffice365AdminPassword", this.SOffice365AdminPassword_Item.Get(context));


            // Outputs
            lstScriptArgs.Add(new ScriptArgument("DistributionGroups", typeof(IEnumerable<Object>), context, this.DistributionGroups, false));
            // Output entries use the overload that takes the context and the OutArgument itself
            // instead of a value, so each result is tied to its workflow binding.
            lstScriptArgs.Add(new ScriptArgument("GroupsCount", typeof(System.Int32), context, this.GroupsCount, false));
            lstScriptArgs.Add(new ScriptArgument("OutPut_64", typeof(System.String), context, this.OutPut_64, false));

            lstScriptArgs.Add(new ScriptArgument("ResultString", typeof(System.String), context, this.ResultString, false));

            lstScriptArgs.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<Object>), context, this.Results_x64, false));
            // Result is not declared in this class but inherited from ScriptActivity.
            lstScriptArgs.Add(new ScriptArgument("Result", typeof(System.Int32), context, this.Result, false));

            // All eight entries, two inputs and six outputs, are built before this one call;
            // rtNone and OutputType.Xml are fixed choices for this activity.
            this.Execute64bit(
            lstScriptArgs,
            ExecutionEngineEnums.RunspaceType.rtNone,
            ScriptActivity.OutputType.Xml);
        }
        #endregion
    }
}
