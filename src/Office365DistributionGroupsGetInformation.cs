/*
 * Workflow activity that runs a script to read a distribution group's properties: it takes admin
 * credentials and a group name as inputs and exposes the group's attributes as string outputs.
 * Each input is a set of four members: the bound argument, a display string that CacheMetadata
 * checks, an item argument passed to AddLinkedOjbect, and an item-property name passed into the
 * script argument. The workflow runtime calls CacheMetadata before Execute, and CacheMetadata
 * sends all three display strings to ValidateRequiredString. Execute reads every input from the
 * current context and passes the password through EncryptUtil.Decrypt. It then builds one
 * ScriptArgument list, inputs followed by outputs, and hands that list to Execute64bit with XML
 * output.
 */
using System.Activities;

namespace PolicyExecutor
{
    /// <summary>
    /// Sealed, so its behaviour can only be changed here or in the ScriptActivity base; it adds no
    /// logic beyond the constructor and the two overrides.
    /// </summary>
    public sealed class Office365DistributionGroupsGetInformation : ScriptActivity
    {
        /// <summary>
        /// First of the four members each input has: the InArgument holds the runtime value read in
        /// Execute, _DisplayArg is the string CacheMetadata validates, _Item is handed to
        /// AddLinkedOjbect, and _ItemProp is the second ScriptArgument constructor argument. A new
        /// input needs all four, each wired into both overrides.
        /// </summary>
        public InArgument<string> SOffice365AdminUsername
        {
            get;
            set;
        }

        /// <summary>
        /// CacheMetadata passes this string, not the InArgument, to ValidateRequiredString.
        /// </summary>
        public string SOffice365AdminUsername_DisplayArg
        {
            get;
            set;
        }

        /// <summary>
        /// Read with Get(context) in Execute and registered with AddLinkedOjbect under
        /// "SOffice365AdminUsername", the same name string its ScriptArgument uses.
        /// </summary>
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

        /// <summary>
        /// Typed as Password rather than string; Execute runs its value through EncryptUtil.Decrypt
        /// before it enters the parameter list, while the ScriptArgument still records
        /// typeof(Password).
        /// </summary>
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
        /// The group to look up; like the credentials, it is checked through GroupName_DisplayArg
        /// in CacheMetadata and sent with GroupName_ItemProp.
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
        /// Start of the group-attribute outputs. All of them are OutArgument&lt;string&gt;, so
        /// flag, size and time attributes such as ModerationEnabled, MaxSendSize or
        /// LastExchangeChangedTime are exposed as text. Execute registers each one under a name
        /// string equal to its property name.
        /// </summary>
        public OutArgument<string> Name
        {
            get;
            set;
        }

        public OutArgument<string> RunspaceId
        {
            get;
            set;
        }

        public OutArgument<string> GroupType
        {
            get;
            set;
        }

        public OutArgument<string> SamAccountName
        {
            get;
            set;
        }

        public OutArgument<string> BypassNestedModerationEnabled
        {
            get;
            set;
        }

        public OutArgument<string> MemberJoinRestriction
        {
            get;
            set;
        }

        public OutArgument<string> MemberDepartRestriction
        {
            get;
            set;
        }

        public OutArgument<string> ExpansionServer
        {
            get;
            set;
        }

        public OutArgument<string> ReportToManagerEnabled
        {
            get;
            set;
        }

        public OutArgument<string> ReportToOriginatorEnabled
        {
            get;
            set;
        }

        public OutArgument<string> SendOofMessageToOriginatorEnabled
        {
            get;
            set;
        }

        public OutArgument<string> Alias
        {
            get;
            set;
        }

        public OutArgument<string> ArbitrationMailbox
        {
            get;
            set;
        }

        public OutArgument<string> OrganizationalUnit
        {
            get;
            set;
        }

        /// <summary>
        /// The fifteen custom attributes are declared, and added in Execute, in the order 1, 10 to
        /// 15, then 2 to 9, and the two places match.
        /// </summary>
        public OutArgument<string> CustomAttribute1
        {
            get;
            set;
        }

        public OutArgument<string> CustomAttribute10
        {
            get;
            set;
        }

        public OutArgument<string> CustomAttribute11
        {
            get;
            set;
        }

        public OutArgument<string> CustomAttribute12
        {
            get;
            set;
        }

        public OutArgument<string> CustomAttribute13
        {
            get;
            set;
        }

        public OutArgument<string> CustomAttribute14
        {
            get;
            set;
        }

        public OutArgument<string> CustomAttribute15
        {
            get;
            set;
        }

        public OutArgument<string> CustomAttribute2
        {
            get;
            set;
        }

        public OutArgument<string> CustomAttribute3
        {
            get;
            set;
        }

        public OutArgument<string> CustomAttribute4
        {
            get;
            set;
        }

        public OutArgument<string> CustomAttribute5
        {
            get;
            set;
        }

        public OutArgument<string> CustomAttribute6
        {
            get;
            set;
        }

        public OutArgument<string> CustomAttribute7
        {
            get;
            set;
        }

        public OutArgument<string> CustomAttribute8
        {
            get;
            set;
        }

        public OutArgument<string> CustomAttribute9
        {
            get;
            set;
        }

        /// <summary>
        /// Named GroupDisplayName so it stays separate from the inherited DisplayName, which the
        /// constructor sets to the activity's label.
        /// </summary>
        public OutArgument<string> GroupDisplayName
        {
            get;
            set;
        }

        public OutArgument<string> ExternalDirectoryObjectId
        {
            get;
            set;
        }

        public OutArgument<string> HiddenFromAddressListsEnabled
        {
            get;
            set;
        }

        public OutArgument<string> LastExchangeChangedTime
        {
            get;
            set;
        }

        public OutArgument<string> LegacyExchangeDN
        {
            get;
            set;
        }

        public OutArgument<string> MaxSendSize
        {
            get;
            set;
        }

        public OutArgument<string> MaxReceiveSize
        {
            get;
            set;
        }

        public OutArgument<string> ModerationEnabled
        {
            get;
            set;
        }

        public OutArgument<string> EmailAddressPolicyEnabled
        {
            get;
            set;
        }

        public OutArgument<string> PrimarySmtpAddress
        {
            get;
            set;
        }

        public OutArgument<string> RecipientType
        {
            get;
            set;
        }

        public OutArgument<string> RecipientTypeDetails
        {
            get;
            set;
        }

        public OutArgument<string> RequireSenderAuthenticationEnabled
        {
            get;
            set;
        }

        public OutArgument<string> SimpleDisplayName
        {
            get;
            set;
        }

        public OutArgument<string> SendModerationNotifications
        {
            get;
            set;
        }

        public OutArgument<string> WindowsEmailAddress
        {
            get;
            set;
        }

        public OutArgument<string> MailTip
        {
            get;
            set;
        }

        /// <summary>
        /// Generic outputs: OutPut_64 and ResultString as text and Results_x64 as an object
        /// sequence. Execute adds them, with the inherited Result, after all the group attributes.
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
        /// Default name of activity is 'Office365DistributionGroupsGetInformation'
        /// </summary>
        public Office365DistributionGroupsGetInformation()
        {
            // The label comes from the resource text class rather than a literal.
            this.DisplayName = GVCommon.Activity_ResourceText.Office365DistributionGroupsGetInformation_DisplayName;
        }

        /// <summary>
        /// The workflow runtime calls this while preparing the activity, before any Execute. The
        /// base call comes first so the base class's registration happens before the three
        /// required-input checks are added.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Initialize GeneralActivity and it's values
            base.CacheMetadata(metadata);

            // Required parameters
            // Validate required input parameters, if there is no value entered in corresponding item, then skip this activity.
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.Office365DistributionGroupsGetInformation_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.Office365DistributionGroupsGetInformation_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
            // GroupName is validated alongside both credentials, so all three inputs of this
            // activity are checked.
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.Office365DistributionGroupsGetInformation_IP_GroupName_Label, GroupName_DisplayArg);
        }

        /// <summary>
        /// Builds a fresh ScriptArgument list from the current context on each run and ends by
        /// delegating to Execute64bit. Outputs are not read here; they are passed as OutArgument
        /// bindings together with the context.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            // Parameters
            System.Collections.Generic.List<ScriptArgument> lstParams = new System.Collections.Generic.List<ScriptArgument>();
            // Cleared before any input is added, so entries from an earlier execution of the same
            // activity instance do not remain in the base class's m_dicRunParameters.
            this.m_dicRunParameters.Clear();

            // Add script parameters
            lstParams.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string), this.SOffice365AdminUsername.Get(context), this.SOffice365AdminUsername.Direction.ToString(), true));
            // Each input's ScriptArgument is followed by AddLinkedOjbect with the same name
            // string, so both stay keyed alike.
            this.AddLinkedOjbect("SOffice365AdminUsername", this.SOffice365AdminUsername_Item.Get(context));

            // Unlike the username and group entries, this one passes the decrypted value and an
            // extra trailing false to the ScriptArgument constructor.
            lstParams.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt(this.SOffice365AdminPassword.Get(context)), this.SOffice365AdminPassword.Direction.ToString(), true, false));
            this.AddLinkedOjbect("SOffice365AdminPassword", this.SOffice365AdminPassword_Item.Get(context));

            lstParams.Add(new ScriptArgument("GroupName", GroupName_ItemProp, typeof(string), this.GroupName.Get(context), this.GroupName.Direction.ToString(), true));
            this.AddLinkedOjbect("GroupName", this.GroupName_Item.Get(context));

            // Add output parameters
            lstParams.Add(new ScriptArgument("Name", typeof(string), context, Name));
            // Output entries use the four-argument constructor: name, type, context and the
            // OutArgument itself. The name strings follow the property declaration order.
            lstParams.Add(new ScriptArgument("RunspaceId", typeof(string), context, RunspaceId));
            lstParams.Add(new ScriptArgument("GroupType", typeof(string), context, GroupType));
            lstParams.Add(new ScriptArgument("SamAccountName", typeof(string), context, SamAccountName));
            lstParams.Add(new ScriptArgument("BypassNestedModerationEnabled", typeof(string), context, BypassNestedModerationEnabled));
            lstParams.Add(new ScriptArgument("MemberJoinRestriction", typeof(string), context, MemberJoinRestriction));
            lstParams.Add(new ScriptArgument("MemberDepartRestriction", typeof(string), context, MemberDepartRestriction));
            lstParams.Add(new ScriptArgument("ExpansionServer", typeof(string), context, ExpansionServer));
            lstParams.Add(new ScriptArgument("ReportToManagerEnabled", typeof(string), context, ReportToManagerEnabled));
            lstParams.Add(new ScriptArgument("ReportToOriginatorEnabled", typeof(string), context, ReportToOriginatorEnabled));
            lstParams.Add(new ScriptArgument("SendOofMessageToOriginatorEnabled", typeof(string), context, SendOofMessageToOriginatorEnabled));
            lstParams.Add(new ScriptArgument("Alias", typeof(string), context, Alias));
            lstParams.Add(new ScriptArgument("ArbitrationMailbox", typeof(string), context, ArbitrationMailbox));
            lstParams.Add(new ScriptArgument("OrganizationalUnit", typeof(string), context, OrganizationalUnit));
            lstParams.Add(new ScriptArgument("CustomAttribute1", typeof(string), context, CustomAttribute1));
            lstParams.Add(new ScriptArgument("CustomAttribute10", typeof(string), context, CustomAttribute10));
            lstParams.Add(new ScriptArgument("CustomAttribute11", typeof(string), context, CustomAttribute11));
            lstParams.Add(new ScriptArgument("CustomAttribute12", typeof(string), context, CustomAttribute12));
            lstParams.Add(new ScriptArgument("CustomAttribute13", typeof(string), context, CustomAttribute13));
            lstParams.Add(new ScriptArgument("CustomAttribute14", typeof(string), context, CustomAttribute14));
            lstParams.Add(new ScriptArgument("CustomAttribute15", typeof(string), context, CustomAttribute15));
            lstParams.Add(new ScriptArgument("CustomAttribute2", typeof(string), context, CustomAttribute2));
            lstParams.Add(new ScriptArgument("CustomAttribute3", typeof(string), context, CustomAttribute3));
            lstParams.Add(new ScriptArgument("CustomAttribute4", typeof(string), context, CustomAttribute4));
            lstParams.Add(new ScriptArgument("CustomAttribute5", typeof(string), context, CustomAttribute5));
            lstParams.Add(new ScriptArgument("CustomAttribute6", typeof(string), context, CustomAttribute6));
            lstParams.Add(new ScriptArgument("CustomAttribute7", typeof(string), context, CustomAttribute7));
            lstParams.Add(new ScriptArgument("CustomAttribute8", typeof(string), context, CustomAttribute8));
            lstParams.Add(new ScriptArgument("CustomAttribute9", typeof(string), context, CustomAttribute9));
            // Bound under "GroupDisplayName", not "DisplayName", matching the property.
            lstParams.Add(new ScriptArgument("GroupDisplayName", typeof(string), context, GroupDisplayName));
            lstParams.Add(new ScriptArgument("ExternalDirectoryObjectId", typeof(string), context, ExternalDirectoryObjectId));
            lstParams.Add(new ScriptArgument("HiddenFromAddressListsEnabled", typeof(string), context, HiddenFromAddressListsEnabled));
            lstParams.Add(new ScriptArgument("LastExchangeChangedTime", typeof(string), context, LastExchangeChangedTime));
            lstParams.Add(new ScriptArgument("LegacyExchangeDN", typeof(string), context, LegacyExchangeDN));
            lstParams.Add(new ScriptArgument("MaxSendSize", typeof(string), context, MaxSendSize));
            lstParams.Add(new ScriptArgument("MaxReceiveSize", typeof(string), context, MaxReceiveSize));
            lstParams.Add(new ScriptArgument("ModerationEnabled", typeof(string), context, ModerationEnabled));
            lstParams.Add(new ScriptArgument("EmailAddressPolicyEnabled", typeof(string), context, EmailAddressPolicyEnabled));
            lstParams.Add(new ScriptArgument("PrimarySmtpAddress", typeof(string), context, PrimarySmtpAddress));
            lstParams.Add(new ScriptArgument("RecipientType", typeof(string), context, RecipientType));
            lstParams.Add(new ScriptArgument("RecipientTypeDetails", typeof(string), context, RecipientTypeDetails));
            lstParams.Add(new ScriptArgument("RequireSenderAuthenticationEnabled", typeof(string), context, RequireSenderAuthenticationEnabled));
            lstParams.Add(new ScriptArgument("SimpleDisplayName", typeof(string), context, SimpleDisplayName));
            lstParams.Add(new ScriptArgument("SendModerationNotifications", typeof(string), context, SendModerationNotifications));
            lstParams.Add(new ScriptArgument("WindowsEmailAddress", typeof(string), context, WindowsEmailAddress));
            lstParams.Add(new ScriptArgument("MailTip", typeof(string), context, MailTip));

            // Generic output parameters
            lstParams.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64));
            // Results_x64, added next, is the only entry typed as IEnumerable<object>.
            lstParams.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString));
            lstParams.Add(new ScriptArgument("Results_x64", typeof(System.Collections.Generic.IEnumerable<object>), context, Results_x64));
            // Result is the inherited int argument rather than a property of this class and is the
            // last entry. After it, the finished list goes to Execute64bit with
            // RunspaceType.rtNone and XML output, so every entry must be added before that call.
            lstParams.Add(new ScriptArgument("Result", typeof(int), context, this.Result));

            // 64 bit
            this.Execute64bit(lstParams, ExecutionEngineEnums.RunspaceType.rtNone, ScriptActivity.OutputType.Xml);
        }
    }
}
