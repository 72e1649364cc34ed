/*
 * Workflow activity that takes Office 365 admin credentials and returns role groups with their
 * count plus status outputs. CacheMetadata validates the two designer display strings for the
 * credentials. Execute resets m_dicRunParameters and turns each input into a ScriptArgument and a
 * linked-object entry. It binds each output, then passes the finished list to Execute64bit in one
 * call.
 */
using GVCommon;
using System;
using System.Collections.Generic;
using System.Activities;

namespace PolicyExecutor
{
    public sealed class Office365RoleGroupListAllGroups : ScriptActivity
    {
        // Define an activity input argument of type string
        public InArgument<string> SOffice365AdminUsername { get; set; }
        /// <summary>
        /// Design-time text that ValidateRequiredString checks; it is not read in Execute.
        /// </summary>
        public string SOffice365AdminUsername_DisplayArg { get; set; }
        public InArgument<Object> SOffice365AdminUsername_Item { get; set; }
        /// <summary>
        /// Passed to the ScriptArgument constructor next to the runtime username value.
        /// </summary>
        public string SOffice365AdminUsername_ItemProp { get; set; }

        // Define an activity input argument of type Password
        public InArgument<Password> SOffice365AdminPassword { get; set; }
        public string SOffice365AdminPassword_DisplayArg { get; set; }
        public InArgument<Object> SOffice365AdminPassword_Item { get; set; }
        public string SOffice365AdminPassword_ItemProp { get; set; }


        // Define the activity output arguments
        public OutArgument<IEnumerable<Object>> RoleGroups { get; set; }
        public OutArgument<int> RoleGroupsCount { get; set; }
        public OutArgument<string> OutPut_64 { get; set; }

        public OutArgument<string> ResultString { get; set; }

        public OutArgument<IEnumerable<Object>> Results_x64 { get; set; }

        public Office365RoleGroupListAllGroups()
        {
            // The display name comes from the resource table rather than a literal.
            this.DisplayName = Activity_ResourceText.Office365RoleGroupListAllGroups_DisplayName;
        }

        #region Metadata

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Validate that our required string is neither null nor empty.
            ValidateRequiredString(
            metadata,
            Activity_ResourceText.Office365RoleGroupListAllGroups_IP_SOffice365AdminUsername_Label,
            this.SOffice365AdminUsername_DisplayArg);

            // Second of the two checks; both run on every metadata pass.
            ValidateRequiredString(
            metadata,
            Activity_ResourceText.Office365RoleGroupListAllGroups_IP_SOffice365AdminPassword_Label,
            this.SOffice365AdminPassword_DisplayArg);


        }

        protected override void Execute(NativeActivityContext context)
        {
            // A new list is created per execution, so entries from an earlier run never carry
            // over.
            List<ScriptArgument> lstScriptArgs = new List<ScriptArgument>();

            // Make sure all our run time parameters are clear.
            this.m_dicRunParameters.Clear();

            // Run-time Input Parameters.

            lstScriptArgs.Add(new ScriptArgument("SOffice365AdminUsername", this.SOffice365AdminUsername_ItemProp, typeof(String), this.SOffice365AdminUsername.Get(context), this.SOffice365AdminUsername.Direction.ToString(), true));
            // Registered under the same literal key as the ScriptArgument.
            this.AddLinkedOjbect("SOffice365AdminUsername", this.SOffice365AdminUsername_Item.Get(context));

            // EncryptUtil.Decrypt is applied to the InArgument value here, at run time, not at
            // design time.
            lstScriptArgs.Add(new ScriptArgument("SOffice365AdminPassword", this.SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt(this.SOffice365AdminPassword.Get(context)), this.SOffice365AdminPassword.Direction.ToString(), true, false));
            this.AddLinkedOjbect("SOffice365AdminPassword", this.SOffice365AdminPassword_Item.Get(context));


            // Outputs
            lstScriptArgs.Add(new ScriptArgument("OutPut_64", typeof(System.String), context, this.OutPut_64, false));

            // RoleGroups is bound as IEnumerable<Object> and RoleGroupsCount as Int32, matching
            // the declared OutArgument types.
            lstScriptArgs.Add(new ScriptArgument("RoleGroups", typeof(IEnumerable<Object>), context, this.RoleGroups, false));
            lstScriptArgs.Add(new ScriptArgument("RoleGroupsCount", typeof(System.Int32), context, this.RoleGroupsCount, false));

            lstScriptArgs.Add(new ScriptArgument("ResultString", typeof(System.String), context, this.ResultString, false));

            // Result is the inherited status output from ScriptActivity.
            lstScriptArgs.Add(new ScriptArgument("Result", typeof(System.Int32), context, this.Result, false));
            lstScriptArgs.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<Object>), context, this.Results_x64, false));

            // The eight entries, two inputs and six outputs, go to Execute64bit together.
            this.Execute64bit(
            lstScriptArgs,
            ExecutionEngineEnums.RunspaceType.rtNone,
            ScriptActivity.OutputType.Xml);
        }
        #endregion
    }

}
