/*
 * Workflow activity that takes Office 365 admin credentials and a group name and exposes a
 * Conditional string along with status outputs. CacheMetadata checks the username and password
 * display strings. Execute clears m_dicRunParameters and adds one ScriptArgument per input and
 * output. It registers a linked object for each of the three inputs, then calls Execute64bit once
 * with the finished list.
 */
using GVCommon;
using System;
using System.Collections.Generic;
using System.Activities;

namespace PolicyExecutor
{
    public sealed class Office365RoleGroupExists : ScriptActivity
    {
        // Define an activity input argument of type string
        public InArgument<string> SOffice365AdminUsername { get; set; }
        public string SOffice365AdminUsername_DisplayArg { get; set; }
        public InArgument<Object> SOffice365AdminUsername_Item { get; set; }
        public string SOffice365AdminUsername_ItemProp { get; set; }

        // Define an activity input argument of type Password
        public InArgument<Password> SOffice365AdminPassword { get; set; }
        public string SOffice365AdminPassword_DisplayArg { get; set; }
        public InArgument<Object> SOffice365AdminPassword_Item { get; set; }
        public string SOffice365AdminPassword_ItemProp { get; set; }


        // Define an activity input argument of type string
        public InArgument<string> GroupName { get; set; }
        /// <summary>
        /// Designer text for GroupName; Execute reads only GroupName, GroupName_Item and
        /// GroupName_ItemProp, not this string.
        /// </summary>
        public string GroupName_DisplayArg { get; set; }
        public InArgument<Object> GroupName_Item { get; set; }
        public string GroupName_ItemProp { get; set; }

        // Define an activity output argument of type string
        public OutArgument<string> Conditional { get; set; }

        public OutArgument<string> OutPut_64 { get; set; }

        public OutArgument<string> ResultString { get; set; }

        public OutArgument<IEnumerable<Object>> Results_x64 { get; set; }

        public Office365RoleGroupExists()
        {
            this.DisplayName = Activity_ResourceText.Office365RoleGroupExists_DisplayName;
        }

        #region Metadata

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // The base call runs before the required-string checks are added.
            base.CacheMetadata(metadata);

            // Validate that our required string is neither null nor empty.
            ValidateRequiredString(
            metadata,
            Activity_ResourceText.Office365RoleGroupExists_IP_SOffice365AdminUsername_Label,
            this.SOffice365AdminUsername_DisplayArg);

            // The password check mirrors the username check; each pairs a label resource with the
            // display string it applies to.
            ValidateRequiredString(
            metadata,
            Activity_ResourceText.Office365RoleGroupExists_IP_SOffice365AdminPassword_Label,
            this.SOffice365AdminPassword_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> lstScriptArgs = new List<ScriptArgument>();

            // Make sure all our run time parameters are clear.
            this.m_dicRunParameters.Clear();

            // Run-time Input Parameters.

            lstScriptArgs.Add(new ScriptArgument("SOffice365AdminUsername", this.SOffice365AdminUsername_ItemProp, typeof(String), this.SOffice365AdminUsername.Get(context), this.SOffice365AdminUsername.Direction.ToString(), true));
            this.AddLinkedOjbect("SOffice365AdminUsername", this.SOffice365AdminUsername_Item.Get(context));

            // Decrypted before it is stored in the argument list; the trailing false appears only
            // on this password entry.
            lstScriptArgs.Add(new ScriptArgument("SOffice365AdminPassword", this.SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt(this.SOffice365AdminPassword.Get(context)), this.SOffice365AdminPassword.Direction.ToString(), true, false));
            this.AddLinkedOjbect("SOffice365AdminPassword", this.SOffice365AdminPassword_Item.Get(context));

            // GroupName follows the same pattern as the credentials: value plus _ItemProp in the
            // ScriptArgument, then the _Item object under the same key.
            lstScriptArgs.Add(new ScriptArgument("GroupName", this.GroupName_ItemProp, typeof(String), this.GroupName.Get(context), this.GroupName.Direction.ToString(), true));
            this.AddLinkedOjbect("GroupName", this.GroupName_Item.Get(context));


            // Run-time Output Parameters.
            lstScriptArgs.Add(new ScriptArgument("Conditional", typeof(System.String), context, this.Conditional, false));
            // Conditional, registered just above, is typed as String, so whatever it reports
            // arrives as text.
            lstScriptArgs.Add(new ScriptArgument("OutPut_64", typeof(System.String), context, this.OutPut_64, false));

            lstScriptArgs.Add(new ScriptArgument("ResultString", typeof(System.String), context, this.ResultString, false));

            // Result comes from ScriptActivity; in this list it precedes Results_x64.
            lstScriptArgs.Add(new ScriptArgument("Result", typeof(System.Int32), context, this.Result, false));
            lstScriptArgs.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<Object>), context, this.Results_x64, false));

            // Called once, after all eight arguments, three inputs and five outputs, are in the
            // list; the runspace and output-type choices are fixed.
            this.Execute64bit(
            lstScriptArgs,
            ExecutionEngineEnums.RunspaceType.rtNone,
            ScriptActivity.OutputType.Xml);
        }
        #endregion
    }


}
