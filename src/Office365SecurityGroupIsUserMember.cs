/*
 * Checks whether an address belongs to a security group by handing the work to a script. Execute
 * gathers the admin credentials, a group name and an address, each with its linked item object. It
 * then binds OutPut_64, Conditional, ResultString, the inherited Result and Results_x64 as
 * outputs, and passes the list to Execute64bit with no runspace type and XML output. CacheMetadata
 * checks all four inputs' _DisplayArg strings, so the group and address are treated as required
 * alongside the credentials.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class Office365SecurityGroupIsUserMember : ScriptActivity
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
        /// Spelled Emailaddress, and that exact string is the name given to its ScriptArgument and
        /// AddLinkedOjbect entry, so renaming the property alone leaves the script-side name
        /// unchanged.
        /// </summary>
        public InArgument<string> Emailaddress { get; set; }
        public string Emailaddress_DisplayArg { get; set; }
        public InArgument<Object> Emailaddress_Item { get; set; }
        public string Emailaddress_ItemProp { get; set; }
        
        /// <summary>
        /// Returned as a string, so a workflow that branches on it compares text rather than a
        /// boolean.
        /// </summary>
        public OutArgument<string> Conditional { get; set; }

        public OutArgument<string> OutPut_64 { get; set; }

        public OutArgument<string> ResultString { get; set; }

        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }
    
        public Office365SecurityGroupIsUserMember()
        {
            DisplayName = Activity_ResourceText.Office365SecurityGroupIsUserMember_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.Office365SecurityGroupIsUserMember_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.Office365SecurityGroupIsUserMember_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.Office365SecurityGroupIsUserMember_IP_GroupName_Label, GroupName_DisplayArg);
            // The label comes from this activity's own resource entry, while the value checked is
            // the _DisplayArg string, not the evaluated InArgument.
            ValidateRequiredString(metadata, Activity_ResourceText.Office365SecurityGroupIsUserMember_IP_Emailaddress_Label, Emailaddress_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context)
        {
            List<ScriptArgument> argList = new List<ScriptArgument>();
            // Inherited run state on the activity instance; it is emptied at the start so each
            // execution starts without earlier parameters.
            m_dicRunParameters.Clear();

            //Input Parameter
            argList.Add(new ScriptArgument("SOffice365AdminUsername", this.SOffice365AdminUsername_ItemProp, typeof(string), this.SOffice365AdminUsername.Get(context), this.SOffice365AdminUsername.Direction.ToString(), true));
            AddLinkedOjbect("SOffice365AdminUsername", this.SOffice365AdminUsername_Item.Get(context));
            // The password value is cast to string and decrypted before being passed on, and this
            // entry adds a trailing false flag not used by the other inputs.
            argList.Add(new ScriptArgument("SOffice365AdminPassword", this.SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)this.SOffice365AdminPassword.Get(context)), this.SOffice365AdminPassword.Direction.ToString(), true, false));
            AddLinkedOjbect("SOffice365AdminPassword", this.SOffice365AdminPassword_Item.Get(context));
            argList.Add(new ScriptArgument("GroupName", this.GroupName_ItemProp, typeof(string), this.GroupName.Get(context), this.GroupName.Direction.ToString(), true));
            AddLinkedOjbect("GroupName", this.GroupName_Item.Get(context));
            argList.Add(new ScriptArgument("Emailaddress", this.Emailaddress_ItemProp, typeof(string), this.Emailaddress.Get(context), this.Emailaddress.Direction.ToString(), true));
            // The linked item is registered under the same Emailaddress key as its ScriptArgument,
            // which keeps the value and its source object together.
            AddLinkedOjbect("Emailaddress", this.Emailaddress_Item.Get(context));
            //Output Parmeter
            argList.Add(new ScriptArgument("OutPut_64", typeof(string), context, this.OutPut_64, false));
            argList.Add(new ScriptArgument("Conditional", typeof(string), context, this.Conditional, false));
            argList.Add(new ScriptArgument("ResultString", typeof(string), context, this.ResultString, false));
            // Result is inherited from ScriptActivity and is bound like any other output.
            argList.Add(new ScriptArgument("Result", typeof(int), context, this.Result, false));
            argList.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, this.Results_x64, false));

            // Comes after all arguments are added, since argList is passed over whole and cannot
            // be extended afterwards.
            Execute64bit(argList, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
    }
}
