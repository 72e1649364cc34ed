/*
 * Fetches details about one member of a security group through a script. Execute reads the admin
 * credentials, a group name and an address, each with its linked item object. It then binds nine
 * member-detail outputs plus OutPut_64, ResultString, Result and Results_x64, and runs the list
 * through Execute64bit with no runspace type and XML output. Every member detail comes back as a
 * string, including flags and times. CacheMetadata requires all four inputs' _DisplayArg strings.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class Office365SecurityGroupMemberInformation : ScriptActivity
    {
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
        /// Spelled Emailaddress, matching the string name used in its ScriptArgument and
        /// AddLinkedOjbect calls; the property and those strings must be renamed together.
        /// </summary>
        public InArgument<string> Emailaddress { get; set; }
        public string Emailaddress_DisplayArg { get; set; }
        public InArgument<Object> Emailaddress_Item { get; set; }
        public string Emailaddress_ItemProp { get; set; }
        /// <summary>
        /// The outputs from here through ValidationStatus describe the matched member; each is
        /// bound to a script output of the same name further down.
        /// </summary>
        public OutArgument<string> CommonName { get; set; }

        public OutArgument<string> MemberDisplayedName { get; set; }

        public OutArgument<string> UserEmailAddress { get; set; }

        public OutArgument<string> GroupMemberType { get; set; }

        /// <summary>
        /// Typed as string, not bool, so a workflow testing it compares text rather than true or
        /// false.
        /// </summary>
        public OutArgument<string> IsLicensed { get; set; }

        /// <summary>
        /// Also a plain string, so no date parsing happens in this activity; any conversion is up
        /// to whatever consumes the output.
        /// </summary>
        public OutArgument<string> LastDirSyncTime { get; set; }

        public OutArgument<string> ObjectId { get; set; }

        public OutArgument<string> OverallProvisioningStatus { get; set; }

        public OutArgument<string> ValidationStatus { get; set; }

        /// <summary>
        /// Raw text output from the script run, kept apart from ResultString.
        /// </summary>
        public OutArgument<string> OutPut_64 { get; set; }

        public OutArgument<string> ResultString { get; set; }

        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }
    
        public Office365SecurityGroupMemberInformation()
        {
            // Only the display name is set here; the activity has no default input values.
            DisplayName = Activity_ResourceText.Office365SecurityGroupMemberInformation_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.Office365SecurityGroupMemberInformation_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.Office365SecurityGroupMemberInformation_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.Office365SecurityGroupMemberInformation_IP_GroupName_Label, GroupName_DisplayArg);
            // All four inputs are validated through their _DisplayArg strings, so the group and
            // address are treated as required alongside the credentials.
            ValidateRequiredString(metadata, Activity_ResourceText.Office365SecurityGroupMemberInformation_IP_Emailaddress_Label, Emailaddress_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> argList = new List<ScriptArgument>();
            // Inherited state on the activity instance, cleared first so earlier executions leave
            // no parameters behind.
            m_dicRunParameters.Clear();

            //Input Parameter
            argList.Add(new ScriptArgument("SOffice365AdminUsername", this.SOffice365AdminUsername_ItemProp, typeof(string), this.SOffice365AdminUsername.Get(context), this.SOffice365AdminUsername.Direction.ToString(), true));
            AddLinkedOjbect("SOffice365AdminUsername", this.SOffice365AdminUsername_Item.Get(context));
            // Decrypts the stored password, after casting it to string, before it is passed into
            // the ScriptArgument, and adds a trailing false flag that the other inputs do not
            // pass.
            argList.Add(new ScriptArgument("SOffice365AdminPassword", this.SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)this.SOffice365AdminPassword.Get(context)), this.SOffice365AdminPassword.Direction.ToString(), true, false));
            AddLinkedOjbect("SOffice365AdminPassword", this.SOffice365AdminPassword_Item.Get(context));
            argList.Add(new ScriptArgument("GroupName", this.GroupName_ItemProp, typeof(string), this.GroupName.Get(context), this.GroupName.Direction.ToString(), true));
            AddLinkedOjbect("GroupName", this.GroupName_Item.Get(context));
            argList.Add(new ScriptArgument("Emailaddress", this.Emailaddress_ItemProp, typeof(string), this.Emailaddress.Get(context), this.Emailaddress.Direction.ToString(), true));
            // The linked item for the address is keyed by the same Emailaddress string as its
            // ScriptArgument.
            AddLinkedOjbect("Emailaddress", this.Emailaddress_Item.Get(context));
            //Output Parmeter
            argList.Add(new ScriptArgument("CommonName", typeof(string), context, this.CommonName, false));
            // Each detail output is registered with the context and its OutArgument, under the
            // same name as the property it fills.
            argList.Add(new ScriptArgument("MemberDisplayedName", typeof(string), context, this.MemberDisplayedName, false));
            argList.Add(new ScriptArgument("UserEmailAddress", typeof(string), context, this.UserEmailAddress, false));
            argList.Add(new ScriptArgument("GroupMemberType", typeof(string), context, this.GroupMemberType, false));
            // Bound as typeof(string) to match the string OutArgument; changing one type without
            // the other would mismatch the binding.
            argList.Add(new ScriptArgument("IsLicensed", typeof(string), context, this.IsLicensed, false));
            // Bound as typeof(string) as well, since the property is declared as a string.
            argList.Add(new ScriptArgument("LastDirSyncTime", typeof(string), context, this.LastDirSyncTime, false));
            argList.Add(new ScriptArgument("ObjectId", typeof(string), context, this.ObjectId, false));
            argList.Add(new ScriptArgument("OverallProvisioningStatus", typeof(string), context, this.OverallProvisioningStatus, false));
            argList.Add(new ScriptArgument("ValidationStatus", typeof(string), context, this.ValidationStatus, false));
            argList.Add(new ScriptArgument("OutPut_64", typeof(string), context, this.OutPut_64, false));
            argList.Add(new ScriptArgument("ResultString", typeof(string), context, this.ResultString, false));
            // Result is inherited from ScriptActivity and bound as an int, unlike the string
            // details above.
            argList.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));
            // Results_x64 takes a sequence of objects rather than a single string.
            argList.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, this.Results_x64, false));

            // Runs once argList is complete, with all inputs before all outputs.
            Execute64bit(argList, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
    }
}
