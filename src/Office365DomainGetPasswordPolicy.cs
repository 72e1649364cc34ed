/*
 * Workflow activity that runs a script to read a domain's password policy, using admin credentials
 * and a domain name. It returns NotificationDays and ValidityPeriod as ints, plus the generic text
 * and object outputs. It uses the same four-members-per-input pattern as the activities beside it:
 * CacheMetadata validates the three _DisplayArg strings. Execute reads the inputs from the
 * context, passes the password through EncryptUtil.Decrypt, puts inputs and outputs into one
 * ScriptArgument list and hands it to Execute64bit.
 */
using System.Activities;

namespace PolicyExecutor
{
    public sealed class Office365DomainGetPasswordPolicy : ScriptActivity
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
        /// The domain to query; checked in CacheMetadata through DomainName_DisplayArg and sent
        /// with DomainName_ItemProp.
        /// </summary>
        public InArgument<string> DomainName
        {
            get;
            set;
        }

        public string DomainName_DisplayArg
        {
            get;
            set;
        }

        public InArgument<object> DomainName_Item
        {
            get;
            set;
        }

        public string DomainName_ItemProp
        {
            get;
            set;
        }

        /// <summary>
        /// Besides the inherited Result, these two policy values are the only int outputs here, and
        /// their ScriptArgument entries declare typeof(int) to match.
        /// </summary>
        public OutArgument<int> NotificationDays
        {
            get;
            set;
        }

        public OutArgument<int> ValidityPeriod
        {
            get;
            set;
        }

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
        /// Default name of activity is 'Office365DomainGetPasswordPolicy'
        /// </summary>
        public Office365DomainGetPasswordPolicy()
        {
            // Label taken from the resource text class.
            this.DisplayName = GVCommon.Activity_ResourceText.Office365DomainGetPasswordPolicy_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            // Initialize GeneralActivity and it's values
            base.CacheMetadata(metadata);

            // Required parameters
            // Validate required input parameters, if there is no value entered in corresponding item, then skip this activity.
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.Office365DomainGetPasswordPolicy_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.Office365DomainGetPasswordPolicy_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
            ValidateRequiredString(metadata, GVCommon.Activity_ResourceText.Office365DomainGetPasswordPolicy_IP_DomainName_Label, DomainName_DisplayArg);
        }

        /// <summary>
        /// Build-then-delegate flow. m_dicRunParameters is cleared first, then each input gets a
        /// ScriptArgument and an AddLinkedOjbect entry keyed by the same name.
        /// </summary>
        protected override void Execute(NativeActivityContext context)
        {
            // Parameters
            System.Collections.Generic.List<ScriptArgument> lstParams = new System.Collections.Generic.List<ScriptArgument>();
            this.m_dicRunParameters.Clear();

            // Add script parameters
            lstParams.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string), this.SOffice365AdminUsername.Get(context), this.SOffice365AdminUsername.Direction.ToString(), true));
            this.AddLinkedOjbect("SOffice365AdminUsername", this.SOffice365AdminUsername_Item.Get(context));

            // This password entry ends after the true flag, with no further constructor argument,
            // and still carries the decrypted value under typeof(Password).
            lstParams.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt(this.SOffice365AdminPassword.Get(context)), this.SOffice365AdminPassword.Direction.ToString(), true));
            this.AddLinkedOjbect("SOffice365AdminPassword", this.SOffice365AdminPassword_Item.Get(context));

            lstParams.Add(new ScriptArgument("DomainName", DomainName_ItemProp, typeof(string), this.DomainName.Get(context), this.DomainName.Direction.ToString(), true));
            this.AddLinkedOjbect("DomainName", this.DomainName_Item.Get(context));

            // Add output parameters
            lstParams.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64));
            // OutPut_64 is added ahead of the two typed policy outputs in this list.
            lstParams.Add(new ScriptArgument("NotificationDays", typeof(int), context, NotificationDays));
            lstParams.Add(new ScriptArgument("ValidityPeriod", typeof(int), context, ValidityPeriod));

            // Generic output parameters
            lstParams.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString));
            // Result is the inherited int argument. Results_x64 follows as the final entry, and
            // the list then goes to Execute64bit with rtNone and XML output.
            lstParams.Add(new ScriptArgument("Result", typeof(int), context, this.Result));
            lstParams.Add(new ScriptArgument("Results_x64", typeof(System.Collections.Generic.IEnumerable<object>), context, Results_x64));

            // 64 bit
            this.Execute64bit(lstParams, ExecutionEngineEnums.RunspaceType.rtNone, ScriptActivity.OutputType.Xml);
        }
    }
}
