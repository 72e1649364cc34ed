/*
 * Workflow activity that runs a script to read a role group's properties, taking admin credentials
 * and a group name and exposing the group's attributes as string outputs. Each input follows the
 * four-member pattern: bound argument, validated display string, linked item and item-property
 * name. CacheMetadata checks only the two credential display strings. Execute reads all three
 * inputs from the context and passes the password through EncryptUtil.Decrypt. It builds one
 * ScriptArgument list of inputs then outputs and hands it to Execute64bit with XML output.
 */
using System;
using System.Activities;

namespace PolicyExecutor
{
    public sealed class Office365GetRoleGroup : ScriptActivity
    {
        public InArgument<string> SOffice365AdminUsername
        {
            get;
            set;
        }

        public string SOffice365AdminUsername_DisplayArg
        {
            get;
            set;
        }

        public InArgument<object> SOffice365AdminUsername_Item
        {
            get;
            set;
        }

        public string SOffice365AdminUsername_ItemProp
        {
            get;
            set;
        }

        public InArgument<Password> SOffice365AdminPassword
        {
            get;
            set;
        }

        public string SOffice365AdminPassword_DisplayArg
        {
            get;
            set;
        }

        public InArgument<object> SOffice365AdminPassword_Item
        {
            get;
            set;
        }

        public string SOffice365AdminPassword_ItemProp
        {
            get;
            set;
        }

        /// <summary>
        /// GroupName is read and sent to the script like the credentials, but CacheMetadata makes
        /// no ValidateRequiredString call for GroupName_DisplayArg.
        /// </summary>
        public InArgument<string> GroupName
        {
            get;
            set;
        }

        public string GroupName_DisplayArg
        {
            get;
            set;
        }

        public InArgument<object> GroupName_Item
        {
            get;
            set;
        }

        public string GroupName_ItemProp
        {
            get;
            set;
        }

        /// <summary>
        /// All role-group outputs are strings, including flags and timestamps such as IsValid,
        /// WhenChanged and WhenCreatedUTC. Execute binds each one under a name equal to its
        /// property name.
        /// </summary>
        public OutArgument<string> RunspaceId
        {
            get;
            set;
        }

        /// <summary>
        /// Named RoleGroupDisplayName so it stays distinct from the inherited DisplayName, which
        /// the constructor sets as the activity label.
        /// </summary>
        public OutArgument<string> RoleGroupDisplayName
        {
            get;
            set;
        }

        public OutArgument<string> ExternalDirectoryObjectId
        {
            get;
            set;
        }

        public OutArgument<string> SamAccountName
        {
            get;
            set;
        }

        public OutArgument<string> Description
        {
            get;
            set;
        }

        public OutArgument<string> RoleGroupType
        {
            get;
            set;
        }

        public OutArgument<string> LinkedGroup
        {
            get;
            set;
        }

        public OutArgument<string> LinkedPartnerGroupId
        {
            get;
            set;
        }

        public OutArgument<string> LinkedPartnerOrganizationId
        {
            get;
            set;
        }

        public OutArgument<string> Identity
        {
            get;
            set;
        }

        public OutArgument<string> IsValid
        {
            get;
            set;
        }

        public OutArgument<string> ExchangeVersion
        {
            get;
            set;
        }

        public OutArgument<string> Name
        {
            get;
            set;
        }

        public OutArgument<string> DistinguishedName
        {
            get;
            set;
        }

        /// <summary>
        /// Because using System is in scope, inside this class the simple name Guid resolves to
        /// this property, not to System.Guid; a reference to the struct here needs the full name.
        /// </summary>
        public OutArgument<string> Guid
        {
            get;
            set;
        }

        public OutArgument<string> ObjectClass
        {
            get;
            set;
        }

        public OutArgument<string> WhenChanged
        {
            get;
            set;
        }

        public OutArgument<string> WhenCreated
        {
            get;
            set;
        }

        /// <summary>
        /// The change and creation times are exposed in both local and UTC forms, each as a
        /// separate string output.
        /// </summary>
        public OutArgument<string> WhenChangedUTC
        {
            get;
            set;
        }

        public OutArgument<string> WhenCreatedUTC
        {
            get;
            set;
        }

        public OutArgument<string> OrganizationId
        {
            get;
            set;
        }

        public OutArgument<string> OriginatingServer
        {
            get;
            set;
        }

        /// <summary>
        /// Generic outputs declared in the same shape as in the distribution-group and
        /// password-policy activities: a text output, a result string and an object sequence.
        /// </summary>
        public OutArgument<string> OutPut_64
        {
            get;
            set;
        }

        public OutArgument<string> ResultString
        {
            get;
            set;
        }

        public OutArgument<System.Collections.Generic.IEnumerable<object>> Results_x64
        {
            get;
            set;
        }

        /// <summary>
        /// Default name of activity is 'Office365GetRoleGroup'
        /// </summary>
        public Office365GetRoleGroup()
        {
            // Label taken from the resource text class.
            this.DisplayName = GVCommon.Activity_ResourceText.Office365GetRoleGroup_DisplayName;
        }

        /// <summary>
        /// The base metadata is set up first; then only the username and password display strings
        /// are passed to ValidateRequiredString.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Initialize GeneralActivity and it's values
            base.CacheMetadata(metadata);

            // Required parameters
            // Validate required input parameters, if there is no value entered in corresponding item, then skip this activity.
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.Office365GetRoleGroup_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.Office365GetRoleGroup_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
        }

        /// <summary>
        /// Builds a fresh list on each run after clearing m_dicRunParameters. Each input's
        /// ScriptArgument is paired with an AddLinkedOjbect call under the same name, then every
        /// output is bound before delegating.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            // Parameters
            System.Collections.Generic.List<ScriptArgument> lstParams = new System.Collections.Generic.List<ScriptArgument>();
            this.m_dicRunParameters.Clear();

            // Add script parameters
            lstParams.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string), this.SOffice365AdminUsername.Get(context), this.SOffice365AdminUsername.Direction.ToString(), true));
            this.AddLinkedOjbect("SOffice365AdminUsername", this.SOffice365AdminUsername_Item.Get(context));

            // The password entry passes the decrypted value with typeof(Password) and an extra
            // trailing false after the true flag.
            lstParams.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt(this.SOffice365AdminPassword.Get(context)), this.SOffice365AdminPassword.Direction.ToString(), true, false));
            this.AddLinkedOjbect("SOffice365AdminPassword", this.SOffice365AdminPassword_Item.Get(context));

            // GroupName is added whatever its display string held, since CacheMetadata did not
            // check it.
            lstParams.Add(new ScriptArgument("GroupName", GroupName_ItemProp, typeof(string), this.GroupName.Get(context), this.GroupName.Direction.ToString(), true));
            this.AddLinkedOjbect("GroupName", this.GroupName_Item.Get(context));

            // Add output parameters
            lstParams.Add(new ScriptArgument("RunspaceId", typeof(string), context, RunspaceId));
            lstParams.Add(new ScriptArgument("RoleGroupDisplayName", typeof(string), context, RoleGroupDisplayName));
            lstParams.Add(new ScriptArgument("ExternalDirectoryObjectId", typeof(string), context, ExternalDirectoryObjectId));
            lstParams.Add(new ScriptArgument("SamAccountName", typeof(string), context, SamAccountName));
            lstParams.Add(new ScriptArgument("Description", typeof(string), context, Description));
            lstParams.Add(new ScriptArgument("RoleGroupType", typeof(string), context, RoleGroupType));
            lstParams.Add(new ScriptArgument("LinkedGroup", typeof(string), context, LinkedGroup));
            lstParams.Add(new ScriptArgument("LinkedPartnerGroupId", typeof(string), context, LinkedPartnerGroupId));
            lstParams.Add(new ScriptArgument("LinkedPartnerOrganizationId", typeof(string), context, LinkedPartnerOrganizationId));
            lstParams.Add(new ScriptArgument("Identity", typeof(string), context, Identity));
            lstParams.Add(new ScriptArgument("IsValid", typeof(string), context, IsValid));
            lstParams.Add(new ScriptArgument("ExchangeVersion", typeof(string), context, ExchangeVersion));
            lstParams.Add(new ScriptArgument("Name", typeof(string), context, Name));
            lstParams.Add(new ScriptArgument("DistinguishedName", typeof(string), context, DistinguishedName));
            // Here Guid is the OutArgument property, by the name lookup described on its
            // declaration.
            lstParams.Add(new ScriptArgument("Guid", typeof(string), context, Guid));
            lstParams.Add(new ScriptArgument("ObjectClass", typeof(string), context, ObjectClass));
            lstParams.Add(new ScriptArgument("WhenChanged", typeof(string), context, WhenChanged));
            lstParams.Add(new ScriptArgument("WhenCreated", typeof(string), context, WhenCreated));
            lstParams.Add(new ScriptArgument("WhenChangedUTC", typeof(string), context, WhenChangedUTC));
            lstParams.Add(new ScriptArgument("WhenCreatedUTC", typeof(string), context, WhenCreatedUTC));
            lstParams.Add(new ScriptArgument("OrganizationId", typeof(string), context, OrganizationId));
            lstParams.Add(new ScriptArgument("OriginatingServer", typeof(string), context, OriginatingServer));

            // Generic output parameters
            lstParams.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64));
            lstParams.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString));
            // Result, the inherited int argument, comes before Results_x64. The list is then
            // handed to Execute64bit with rtNone and XML output, so no entry can be added after
            // that point.
            lstParams.Add(new ScriptArgument("Result", typeof(int), context, this.Result));
            lstParams.Add(new ScriptArgument("Results_x64", typeof(System.Collections.Generic.IEnumerable<object>), context, Results_x64));

            // 64 bit
            this.Execute64bit(lstParams, ExecutionEngineEnums.RunspaceType.rtNone, ScriptActivity.OutputType.Xml);
        }
    }
}
