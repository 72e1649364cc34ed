/*
 * Workflow activity that asks the inherited script runner for folder statistics of a mailbox given
 * by email address. The results come back as the FOLDERSTATS collection and the FOLDERCOUNT
 * number. The inputs are admin credentials, the email address, a folder name and the
 * GETFORALLFOLDERSORONEFOLDER switch, which the constructor sets to true. CacheMetadata checks
 * only the two credential fields. Execute clears the per-instance run dictionary and builds one
 * ScriptArgument per input, linking each string input's _Item. It then binds the outputs and calls
 * Execute64bit once.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Collections.Generic;
using GVCommon;

namespace PolicyExecutor
{
    public sealed class Office365GetMailboxFolderStatistics : ScriptActivity
    {
        #region InArguments

        [Description("")]
        public InArgument<string> SOffice365AdminUsername { get; set; }
        public string SOffice365AdminUsername_DisplayArg { get; set; }
        public InArgument<Object> SOffice365AdminUsername_Item { get; set; }
        public string SOffice365AdminUsername_ItemProp { get; set; }

        [Description("")]
        public InArgument<Password> SOffice365AdminPassword { get; set; }
        public string SOffice365AdminPassword_DisplayArg { get; set; }
        public InArgument<Object> SOffice365AdminPassword_Item { get; set; }
        public string SOffice365AdminPassword_ItemProp { get; set; }

        /// <summary>
        /// EmailAddress and Folder use the full four-member shape but are not passed to the
        /// required-field check in CacheMetadata.
        /// </summary>
        [Description("")]
        public InArgument<string> EmailAddress { get; set; }
        public string EmailAddress_DisplayArg { get; set; }
        public InArgument<Object> EmailAddress_Item { get; set; }
        public string EmailAddress_ItemProp { get; set; }

        [Description("")]
        public InArgument<string> Folder { get; set; }
        public string Folder_DisplayArg { get; set; }
        public InArgument<Object> Folder_Item { get; set; }
        public string Folder_ItemProp { get; set; }

        /// <summary>
        /// This bool has no _DisplayArg, _Item or _ItemProp members, so it is neither validated nor
        /// linked; it defaults to true from the constructor.
        /// </summary>
        [Description("")]
        public InArgument<bool> GETFORALLFOLDERSORONEFOLDER { get; set; }

        #endregion


        #region OutArguments

        [Description("")]
        public OutArgument<string> OutPut_64 { get; set; }

        /// <summary>
        /// Bound as IEnumerable&lt;Object&gt; in Execute; this class never assigns it.
        /// </summary>
        [Description("")]
        public OutArgument<IEnumerable<Object>> FOLDERSTATS { get; set; }

        /// <summary>
        /// Typed double, not Int32, and bound with the matching typeof(double); changing one
        /// without the other would make the declared and bound types disagree.
        /// </summary>
        [Description("")]
        public OutArgument<double> FOLDERCOUNT { get; set; }

        [Description("")]
        public OutArgument<string> ResultString { get; set; }

        [Description("")]
        public OutArgument<IEnumerable<Object>> Results_x64 { get; set; }

        #endregion

        #region Constructor
        public Office365GetMailboxFolderStatistics()
        {
            this.DisplayName = Activity_ResourceText.Office365GetMailboxFolderStatistics_DisplayName;
            // Assigning a bool makes a literal InArgument, so a designer who never touches this
            // input gets true at run time.
            this.GETFORALLFOLDERSORONEFOLDER = true;

        }
        #endregion

        #region CacheMetadata
        protected override void CacheMetadata(NativeActivityMetadata metadata)
        {

            // Input fields validation
            base.CacheMetadata(metadata);
            // Only the username and password are required here; the base call runs first.
            base.ValidateRequiredString(metadata, Activity_ResourceText.Office365GetMailboxFolderStatistics_IP_SOffice365AdminUsername_Label, this.SOffice365AdminUsername_DisplayArg);
            base.ValidateRequiredString(metadata, Activity_ResourceText.Office365GetMailboxFolderStatistics_IP_SOffice365AdminPassword_Label, this.SOffice365AdminPassword_DisplayArg);

        }
        #endregion

        #region Execute
        protected override void Execute(NativeActivityContext context)
        {

            var parameters = new List<ScriptArgument>();
            // The dictionary is instance state that persists between runs, so it is cleared before
            // the inputs are linked again.
            this.m_dicRunParameters.Clear();

            parameters.Add(new ScriptArgument("SOffice365AdminUsername", this.SOffice365AdminUsername_ItemProp, typeof(string), this.SOffice365AdminUsername.Get(context), this.SOffice365AdminUsername.Direction.ToString(), true));
            this.AddLinkedOjbect("SOffice365AdminUsername", this.SOffice365AdminUsername_Item.Get(context));
            // The cast uses Password's conversion to string, and EncryptUtil.Decrypt provides the
            // plain value; the declared type stays Password and an extra false is passed.
            parameters.Add(new ScriptArgument("SOffice365AdminPassword", this.SOffice365AdminPassword_ItemProp, typeof(Password), EncryptUtil.Decrypt((string)this.SOffice365AdminPassword.Get(context)), this.SOffice365AdminPassword.Direction.ToString(), true, false));
            this.AddLinkedOjbect("SOffice365AdminPassword", this.SOffice365AdminPassword_Item.Get(context));
            parameters.Add(new ScriptArgument("EmailAddress", this.EmailAddress_ItemProp, typeof(string), this.EmailAddress.Get(context), this.EmailAddress.Direction.ToString(), true));
            this.AddLinkedOjbect("EmailAddress", this.EmailAddress_Item.Get(context));
            // Folder is added even when it has no value, because nothing here skips empty inputs.
            parameters.Add(new ScriptArgument("Folder", this.Folder_ItemProp, typeof(string), this.Folder.Get(context), this.Folder.Direction.ToString(), true));
            this.AddLinkedOjbect("Folder", this.Folder_Item.Get(context));
            // Read with the shorter constructor that takes no item property, and with no
            // AddLinkedOjbect call after it.
            parameters.Add(new ScriptArgument("GETFORALLFOLDERSORONEFOLDER", typeof(bool), this.GETFORALLFOLDERSORONEFOLDER.Get(context), this.GETFORALLFOLDERSORONEFOLDER.Direction.ToString(), true));

            parameters.Add(new ScriptArgument("OutPut_64", typeof(string), context, this.OutPut_64, false));
            parameters.Add(new ScriptArgument("FOLDERSTATS", typeof(IEnumerable<Object>), context, this.FOLDERSTATS, false));
            parameters.Add(new ScriptArgument("FOLDERCOUNT", typeof(double), context, this.FOLDERCOUNT, false));
            // Result is inherited from ScriptActivity and bound as an Int32 alongside the declared
            // outputs.
            parameters.Add(new ScriptArgument("Result", typeof(Int32), context, this.Result, false));
            parameters.Add(new ScriptArgument("ResultString", typeof(string), context, this.ResultString, false));
            parameters.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<Object>), context, this.Results_x64, false));
            // The full list goes to Execute64bit in a single call with RunspaceType.rtNone and
            // OutputType.Xml.
            Execute64bit(parameters, ExecutionEngineEnums.RunspaceType.rtNone, OutputType.Xml);
        }
        #endregion

    }
}
