/*
 * Given Office 365 admin credentials, this workflow activity outputs security roles, their count
 * and status values. At design time CacheMetadata requires non-empty display strings for both
 * credentials. At run time Execute clears m_dicRunParameters and builds ScriptArgument entries for
 * the two inputs and six outputs. It links each input's _Item object and hands the list to
 * Execute64bit with rtNone and Xml.
 */
using GVCommon;
using System;
using System.Collections.Generic;
using System.Activities;

namespace PolicyExecutor
{
    public sealed class Office365SecurityRoleListAllRoles : ScriptActivity
    {
        // Define an activity input argument of type string
        public InArgument<string> SOffice365AdminUsername { get; set; }
        /// <summary>
        /// Display string checked by CacheMetadata; the runtime username comes from
        /// SOffice365AdminUsername instead.
        /// </summary>
        public string SOffice365AdminUsername_DisplayArg { get; set; }
        /// <summary>
        /// Object linked to the username; its value goes to AddLinkedOjbect in Execute.
        /// </summary>
        public InArgument<Object> SOffice365AdminUsername_Item { get; set; }
        public string SOffice365AdminUsername_ItemProp { get; set; }

        // Define an activity input argument of type Password
        public InArgument<Password> SOffice365AdminPassword { get; set; }
        public string SOffice365AdminPassword_DisplayArg { get; set; }
        public InArgument<Object> SOffice365AdminPassword_Item { get; set; }
        public string SOffice365AdminPassword_ItemProp { get; set; }


        // Define the activity output arguments
        public OutArgument<IEnumerable<Object>> SecurityRoles { get; set; }
        /// <summary>
        /// Bound in Execute as an Int32 output named "SecurityRolesCount".
        /// </summary>
        public OutArgument<int> SecurityRolesCount { get; set; }
        public OutArgument<string> OutPut_64 { get; set; }

        public OutArgument<string> ResultString { get; set; }

        public OutArgument<IEnumerable<Object>> Results_x64 { get; set; }

        public Office365SecurityRoleListAllRoles()
        {
            // Resource lookup for the designer-facing name.
            this.DisplayName = Activity_ResourceText.Office365SecurityRoleListAllRoles_DisplayName;
        }

        #region Metadata

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Base metadata is gathered before the credential checks.
            base.CacheMetadata(metadata);

            // Validate that our required string is neither null nor empty.
            ValidateRequiredString(
            metadata,
            Activity_ResourceText.Office365SecurityRoleListAllRoles_IP_SOffice365AdminUsername_Label,
            this.SOffice365AdminUsername_DisplayArg);

            ValidateRequiredString(
            metadata,
            Activity_ResourceText.Office365SecurityRoleListAllRoles_IP_SOffice365AdminPassword_Label,
            this.SOffice365AdminPassword_DisplayArg);


        }

        protected override void Execute(NativeActivityContext context)
        {
            // Built fresh on each run and filled with inputs first, then outputs.
            List<ScriptArgument> lstScriptArgs = new List<ScriptArgument>();

            // Make sure all our run time parameters are clear.
            this.m_dicRunParameters.Clear();

            // Run-time Input Parameters.

            lstScriptArgs.Add(new ScriptArgument("SOffice365AdminUsername", this.SOffice365AdminUsername_ItemProp, typeof(String), this.SOffice365AdminUsername.Get(context), this.SOffice365AdminUsername.Direction.ToString(), true));
            this.AddLinkedOjbect("SOffice365AdminUsername", this.SOffice365AdminUsername_Item.Get(context));

            // The password reaches the list only after EncryptUtil.Decrypt, with one more trailing
            // false argument than the username entry.
            lstScriptArgs.Add(new ScriptArgument("SOffice365AdminPassword", this.SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt(this.SOffice365AdminPassword.Get(context)), this.SOffice365AdminPassword.Direction.ToString(), true, false));
            // Linked object for the password, keyed by the same literal as its ScriptArgument.
            this.AddLinkedOjbect("SOffice365AdminPassword", this.SOffice365AdminPassword_Item.Get(context));


            // Outputs
            lstScriptArgs.Add(new ScriptArgument("OutPut_64", typeof(System.String), context, this.OutPut_64, false));

            // Each output uses the context-plus-OutArgument overload, so no value is supplied
            // here.
            lstScriptArgs.Add(new ScriptArgument("SecurityRoles", typeof(IEnumerable<Object>), context, this.SecurityRoles, false));
            lstScriptArgs.Add(new ScriptArgument("SecurityRolesCount", typeof(System.Int32), context, this.SecurityRolesCount, false));

            lstScriptArgs.Add(new ScriptArgument("ResultString", typeof(System.String), context, this.ResultString, false));

            // Result is inherited from ScriptActivity.
            lstScriptArgs.Add(new ScriptArgument("Result", typeof(System.Int32), context, this.Result, false));
            lstScriptArgs.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<Object>), context, this.Results_x64, false));

            // Single call once all eight arguments are listed.
            this.Execute64bit(
            lstScriptArgs,
            ExecutionEngineEnums.RunspaceType.rtNone,
            ScriptActivity.OutputType.Xml);
        }
        #endregion
    }

}
