/*
 * Declares a workflow activity that takes administrator credentials and one mailbox address and
 * runs a script through the inherited runner. It returns only raw output strings, a collection and
 * a result code. CacheMetadata requires the two credential display values and a required, valid
 * email address for the mailbox. Execute clears the inherited run parameters, builds the
 * ScriptArgument list with the inputs first and the outputs second, and calls Execute64bit with
 * XML output.
 */
using System.Activities;
//Using directives placed here will apply to all classes within the file 
using GVCommon;
using System.Collections.Generic;

namespace PolicyExecutor
{
    public sealed class DisableMailboxForwarding : ScriptActivity
    {
        #region *   Input properties  +++++++++++++++++++++++++++++++++
        public InArgument<string> SOffice365AdminUsername{ get; set;}

        public string SOffice365AdminUsername_DisplayArg{ get; set;}    //It is for GUI display only.
        /// <summary>
        /// Read by Execute at run time and registered through AddLinkedOjbect under
        /// SOffice365AdminUsername.
        /// </summary>
        public InArgument<object> SOffice365AdminUsername_Item{ get; set;}
        public string SOffice365AdminUsername_ItemProp{ get; set;}       //It is for GUI display only.
        public InArgument<Password> SOffice365AdminPassword{ get; set;}

        public string SOffice365AdminPassword_DisplayArg{ get; set;}    //It is for GUI display only.
        public InArgument<object> SOffice365AdminPassword_Item{ get; set;}
        public string SOffice365AdminPassword_ItemProp{ get; set;}       //It is for GUI display only.
        /// <summary>
        /// Mailbox address. It is sent to the script under the name EmailAddress, not under this
        /// property's name, so renaming the property leaves the script-side name unchanged.
        /// </summary>
        public InArgument<string> EmailOfMailbox{ get; set;}

        public string EmailOfMailbox_DisplayArg{ get; set;}    //It is for GUI display only.
        /// <summary>
        /// Read by Execute and registered through AddLinkedOjbect under EmailAddress.
        /// </summary>
        public InArgument<object> EmailOfMailbox_Item{ get; set;}
        public string EmailOfMailbox_ItemProp{ get; set;}       //It is for GUI display only.
        #endregion

        #region *   Output properties   +++++++++++++++++++++++++++++++++
        public OutArgument<string> OutPut_64{ get; set;}
        public OutArgument<string> ResultString{ get; set;}
        public OutArgument<IEnumerable<object>> Results_x64{ get; set;}
        #endregion

        #region *   Constructor  +++++++++++++++++++++++++++++++++
        //Populate basic information displayed on MMC GUI
        public DisableMailboxForwarding()
        {
            this.DisplayName = Activity_ResourceText.DisableMailboxForwarding_DisplayName;
        }
        #endregion

        #region *   Validate properties   +++++++++++++++++++++++++++++++++
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, Activity_ResourceText.DisableMailboxForwarding_IP_SOffice365AdminUsername_Label, SOffice365AdminUsername_DisplayArg);
            ValidateRequiredString(metadata, Activity_ResourceText.DisableMailboxForwarding_IP_SOffice365AdminPassword_Label, SOffice365AdminPassword_DisplayArg);
            // The email check receives both the display string and the InArgument itself, unlike
            // the plain required-string checks above it.
            ValidateRequiredEmailAddress(metadata, Activity_ResourceText.DisableMailboxForwarding_IP_EmailOfMailbox_Label, EmailOfMailbox_DisplayArg, EmailOfMailbox);
        }
        #endregion * Validate properties

        #region *   Execute   ++++++++++++++++++++++++++++++++++
        protected override void Execute(NativeActivityContext context)
        {
            List <ScriptArgument> lstAudits = new List<ScriptArgument>();
            // This clears run parameters left from a previous run.
            m_dicRunParameters.Clear();

            #region *   Prepare input argments   ++++++++++++++++++++++++++++++++++
            lstAudits.Add(new ScriptArgument("SOffice365AdminUsername", SOffice365AdminUsername_ItemProp, typeof(string),  SOffice365AdminUsername.Get(context), SOffice365AdminUsername.Direction.ToString(), true));
            AddLinkedOjbect("SOffice365AdminUsername", SOffice365AdminUsername_Item.Get(context));
            // Decrypted password, passed without the extra trailing boolean that the Office 365
            // collectors add.
            lstAudits.Add(new ScriptArgument("SOffice365AdminPassword", SOffice365AdminPassword_ItemProp, typeof(Password),  EncryptUtil.Decrypt((string)SOffice365AdminPassword.Get(context)), SOffice365AdminPassword.Direction.ToString(), true));
            AddLinkedOjbect("SOffice365AdminPassword", SOffice365AdminPassword_Item.Get(context));
            // The name EmailAddress appears both here and in the AddLinkedOjbect call below, so
            // the value and its linked object carry the same name. Change them together.
            lstAudits.Add(new ScriptArgument("EmailAddress", EmailOfMailbox_ItemProp, typeof(string),  EmailOfMailbox.Get(context), EmailOfMailbox.Direction.ToString(), true));
            AddLinkedOjbect("EmailAddress", EmailOfMailbox_Item.Get(context));
            #endregion * Prepare input argments

            #region *   Prepare output argments   ++++++++++++++++++++++++++++++++++
            // No formatter outputs here. All results come back as raw strings, a collection and
            // the inherited Result.
            lstAudits.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            lstAudits.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
            lstAudits.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64, false));
            lstAudits.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            #endregion * Prepare output argments

                // Runs with no runspace type and XML output, after every argument is in the list.
                Execute64bit(lstAudits, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
        #endregion * Execute
    }
}
