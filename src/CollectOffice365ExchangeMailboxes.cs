/*
 * Declares a workflow activity that takes an administrator username and an encrypted password, and
 * gathers organization and mailbox data through the inherited script runner. CacheMetadata
 * requires designer display values for both credentials. Execute clears the inherited run
 * parameters, builds a ScriptArgument list of the two inputs with their linked objects and the
 * outputs, and passes it to Execute64bit for XML output. Unlike the directory collector, it takes
 * no domain name.
 */
using System.Activities;
//Using directives placed here will apply to all classes within the file 
using GVCommon;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class CollectOffice365ExchangeMailboxes : ScriptActivity
    {
        #region *   Constructor  +++++++++++++++++++++++++++++++++
        //Populate basic information displayed on MMC GUI
        public CollectOffice365ExchangeMailboxes()
        {
            this.DisplayName = Activity_ResourceText.CollectOffice365ExchangeMailboxes_DisplayName;

        }
        #endregion

        #region *   Input properties  +++++++++++++++++++++++++++++++++
        public InArgument<string> SOffice365AdminUsername{ get; set;}

        public string SOffice365AdminUsername_DisplayArg{ get; set;}    //It is for GUI display only.
        /// <summary>
        /// Read by Execute at run time and registered through AddLinkedOjbect under
        /// SOffice365AdminUsername.
        /// </summary>
        public InArgument<object> SOffice365AdminUsername_Item{ get; set;}    //It is for GUI display only.
        public string SOffice365AdminUsername_ItemProp{ get; set;}       //It is for GUI display only.
        public InArgument<Password> SOffice365AdminPassword{ get; set;}

        public string SOffice365AdminPassword_DisplayArg{ get; set;}    //It is for GUI display only.
        public InArgument<object> SOffice365AdminPassword_Item{ get; set;}    //It is for GUI display only.
        public string SOffice365AdminPassword_ItemProp{ get; set;}       //It is for GUI display only.
        #endregion

        #region *   Output properties   +++++++++++++++++++++++++++++++++
        public OutArgument<object> Organization{ get; set;}
        public OutArgument<object> ServerDetails{ get; set;}
        public OutArgument<IEnumerable<object>> Mailboxes{ get; set;}
        public OutArgument<string> OutPut_64{ get; set;}
        public OutArgument<string> ResultString{ get; set;}
        public OutArgument<IEnumerable<object>> Results_x64{ get; set;}
        #endregion

        #region *   Validate properties   +++++++++++++++++++++++++++++++++
        /// <summary>
        /// Only the two credential inputs are checked, using their designer display strings.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.CollectOffice365ExchangeMailboxes_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.CollectOffice365ExchangeMailboxes_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
        }
        #endregion * Validate properties

        #region *   Execute   ++++++++++++++++++++++++++++++++++
        protected override void Execute(NativeActivityContext context)
        {
            List <ScriptArgument> lstAudits = new List<ScriptArgument>();
            // Clears the inherited run-parameter dictionary so that linked objects from an earlier
            // run of this instance are not carried into this one.
            m_dicRunParameters.Clear();

            #region *   Prepare input argments   ++++++++++++++++++++++++++++++++++
            lstAudits.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string),  SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(), true));
            AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));
            // Decrypted password typed as Password, with the same extra trailing boolean the
            // directory collector passes.
            lstAudits.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password),  EncryptUtil.Decrypt((string)SOffice365AdminPassword.Get(context)), SOffice365AdminPassword.Direction.ToString(), true, false));
            AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));
            #endregion * Prepare input argments

            #region *   Prepare output argments   ++++++++++++++++++++++++++++++++++
            // Organization is one object formatted with three fields: Name, Guid and IsOffice365.
            lstAudits.Add(new ScriptArgument("Organization", typeof(object), context, Organization, false, new ResultsFormatterDic(new string[]{"Name","Guid","IsOffice365"}, "Organization")));
            // Each mailbox record keeps these twelve fields, in this order, under the label
            // Mailbox.
            lstAudits.Add(new ScriptArgument("Mailboxes", typeof(IEnumerable<object>), context, Mailboxes, false, new ResultsFormatterDic(new string[]{"Name","OrganizationGuid","Guid","MailboxGuid","EmailAddress","MailboxSize","ExchangeVersion","MailboxEntries","DisconnectedDate","IsQuarantined","DeletedItemCount","StorageLimitStatus"}, "Mailbox")));
            // Raw string and collection outputs take no formatter, unlike Organization and
            // Mailboxes above.
            lstAudits.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            lstAudits.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
            lstAudits.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64, false));
            // Result comes from the ScriptActivity base and is added last.
            lstAudits.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            #endregion * Prepare output argments

                // Runs only after every input and output is in the list, with no runspace type and
                // XML output.
                Execute64bit(lstAudits, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
        #endregion * Execute
    }
}
