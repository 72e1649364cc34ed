using System.Activities;
using System.Collections.Generic;
using PolicyExecutor.Utils;

namespace PolicyExecutor {

    ///<summary>Use this activity to export an exchange mailbox to a PST file.</summary>
    ///
    public sealed class Export2010MailboxToPST : ScriptActivity {

        public Export2010MailboxToPST() {
            // Display names come from the resource table, so the designer label changes with the
            // resources and not with the class name.
            DisplayName = ValnoLix.Activity_ResourceText.Export2010MailboxToPST_DisplayName;
        }

    ///<summary>Email address of mailbox. </summary>
        public InArgument<string> Mailbox { get; set; }			
        /// <summary>
        /// Each input is a group of four members. The argument itself, a display string used for
        /// design-time validation, a linked object, and the name of the property to read from that
        /// object.
        /// </summary>
        public string Mailbox_DisplayArg { get; set; }
        public InArgument<object> Mailbox_Item { get; set; }
        public string Mailbox_ItemProp { get; set; }	
	
    ///<summary>Array of folder names to be included in PST export. Folder names must be identified in a path format. Folder path should start from the root. </summary>
        public InArgument<string> IncludeFldrs { get; set; }			
        public string IncludeFldrs_DisplayArg { get; set; }
        public InArgument<object> IncludeFldrs_Item { get; set; }
        public string IncludeFldrs_ItemProp { get; set; }	
	
    ///<summary>Array of folder names to be excluded from PST export. Folder names must be identified in a path format. Folder path should start from the root. </summary>
        public InArgument<string> ExcludeFldrs { get; set; }			
        public string ExcludeFldrs_DisplayArg { get; set; }
        public InArgument<object> ExcludeFldrs_Item { get; set; }
        public string ExcludeFldrs_ItemProp { get; set; }	
	
    ///<summary>Parameter for filtering email messages. Uses the same syntax as most basic filters in Outlook. <strong>DO NOT USE THIS PARAMETER FOR LARGE MAILBOXES as it will likely cause the cmdlet to fail.</strong>  .</summary>
        public InArgument<string> Filter { get; set; }			
        public string Filter_DisplayArg { get; set; }
        public InArgument<object> Filter_Item { get; set; }
        public string Filter_ItemProp { get; set; }	
	
    ///<summary>File path to store PST file. </summary>
        public InArgument<string> Path { get; set; }			
        public string Path_DisplayArg { get; set; }
        public InArgument<object> Path_Item { get; set; }
        public string Path_ItemProp { get; set; }	
	
    ///<summary>Object returned from Get-MailboxExportRequest.</summary>
        public OutArgument<object> ExportRequest { get; set; }

    ///<summary>hidden output var for various types of output</summary>
        public OutArgument<string> OutPut_64 { get; set; }

        /// <summary>
        /// Validation runs at design time against the display arguments, not the runtime values, so
        /// an argument bound to an empty expression can still pass.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata) {
            base.CacheMetadata(metadata);

            // Mailbox and Path are the only required inputs here. IncludeFldrs, ExcludeFldrs and
            // Filter may be left empty and are still passed to the script.
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.Export2010MailboxToPST_IP_Mailbox_Label, Mailbox_DisplayArg);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.Export2010MailboxToPST_IP_Path_Label, Path_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context) {
            List<ScriptArgument> lstArguments = new List<ScriptArgument>();
            // The run-parameter dictionary is a field, so it is cleared first to stop values from
            // a previous execution of this activity instance leaking into this run.
            m_dicRunParameters.Clear();
            // input    
            lstArguments.Add(new ScriptArgument("Mailbox", Mailbox_ItemProp, typeof(string), Mailbox.Get(context), Mailbox.Direction.ToString(), true));
            // This registers the linked object under the same name as the argument just added, so
            // the two are paired by that string. Renaming one without the other breaks the
            // pairing.
            AddLinkedOjbect("Mailbox", Mailbox_Item.Get(context));
            lstArguments.Add(new ScriptArgument("IncludeFldrs", IncludeFldrs_ItemProp, typeof(string), IncludeFldrs.Get(context), IncludeFldrs.Direction.ToString(), true));
            AddLinkedOjbect("IncludeFldrs", IncludeFldrs_Item.Get(context));
            lstArguments.Add(new ScriptArgument("ExcludeFldrs", ExcludeFldrs_ItemProp, typeof(string), ExcludeFldrs.Get(context), ExcludeFldrs.Direction.ToString(), true));
            AddLinkedOjbect("ExcludeFldrs", ExcludeFldrs_Item.Get(context));
            lstArguments.Add(new ScriptArgument("Filter", Filter_ItemProp, typeof(string), Filter.Get(context), Filter.Direction.ToString(), true));
            AddLinkedOjbect("Filter", Filter_Item.Get(context));
            lstArguments.Add(new ScriptArgument("Path", Path_ItemProp, typeof(string), Path.Get(context), Path.Direction.ToString(), true));
            AddLinkedOjbect("Path", Path_Item.Get(context));

            // output
            // temp hack to store cout in a variable using 64-bit engine
            lstArguments.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));

            lstArguments.Add(new ScriptArgument("ExportRequest", typeof(object), context, ExportRequest, false));
            // Result is inherited from ScriptActivity and is always passed as an int output, so
            // every activity reports a numeric status alongside its named outputs.
            lstArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            // Export runs the script in the 64-bit PowerShell, also from a 32-bit process, when the
            // system is 64-bit. On a 32-bit system nothing is executed and every output argument
            // keeps whatever value it had before.
            if (OSDetection.IsWin64BitOS(System.Environment.OSVersion)) {
                // rtNone is passed as the runspace type, and Xml output lets typed values such as
                // the object ExportRequest be read back rather than only text.
                Execute64bit(lstArguments, ExecutionEngineEnums.RunspaceType.rtNone
                    , OutputType.Xml
                    );
            }
        }
    }

    ///<summary>This activity returns the storage and send/receive quotas for a mailbox</summary>
    ///
    public sealed class GetMailboxQuotas : ScriptActivity {

        ///<summary>Email Address</summary>
        public InArgument<string> Email { get; set; }			
        public string Email_DisplayArg { get; set; }
        public InArgument<object> Email_Item { get; set; }
        public string Email_ItemProp { get; set; }	
	
        ///<summary>hidden output var for various types of output</summary>
        public OutArgument<string> OutPut_64 { get; set; }

        ///<summary>Display name of the mailbox </summary>
        public OutArgument<string> MailboxDisplayName { get; set; }

        ///<summary>The value, in GB, of the MaxReceiveSize parameter</summary>
        public OutArgument<double> MaxReceiveSize { get; set; }

        ///<summary>The value, in GB, of the MaxSendSize parameter</summary>
        public OutArgument<double> MaxSendSize { get; set; }

        ///<summary>The value, in GB, of the MailboxSize parameter</summary>
        public OutArgument<string> MailboxSize { get; set; }

        ///<summary>The value, in GB, of the ProhibitSendQuota parameter</summary>
        public OutArgument<string> ProhibitSendQuota { get; set; }

        ///<summary>The value, in GB, of the ProhibitSendReceiveQuota parameter</summary>
        public OutArgument<string> ProhibitSendReceiveQuota { get; set; }

        ///<summary>The value, in GB, of the IssueWarningQuota parameter</summary>
        public OutArgument<string> IssueWarningQuota { get; set; }
               
        ///<summary>The value, in GB, of the RulesQuota parameter</summary>
        public OutArgument<string> RulesQuota { get; set; }

        public GetMailboxQuotas() {
            DisplayName = ValnoLix.Activity_ResourceText.GetMailboxQuotas_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata) {
            base.CacheMetadata(metadata);
            // Email is the only input, and it must be given for the activity to validate.
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.GetMailboxQuotas_IP_Email_Label, Email_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context) {
            List<ScriptArgument> lstArguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            // input    
            lstArguments.Add(new ScriptArgument("Email", Email_ItemProp, typeof(string), Email.Get(context), Email.Direction.ToString(), true));
            AddLinkedOjbect("Email", Email_Item.Get(context));

            // output
            // temp hack to store cout in a variable using 64-bit engine
            lstArguments.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            lstArguments.Add(new ScriptArgument("MailboxDisplayName", typeof(string), context, MailboxDisplayName, false));
            // MaxReceiveSize and MaxSendSize are typed as double, while the other quota outputs
            // are strings. The script must return numbers for these two or the conversion into the
            // output arguments cannot hold them.
            lstArguments.Add(new ScriptArgument("MaxReceiveSize", typeof(double), context, MaxReceiveSize, false));
            lstArguments.Add(new ScriptArgument("MaxSendSize", typeof(double), context, MaxSendSize, false));
            lstArguments.Add(new ScriptArgument("MailboxSize", typeof(string), context, MailboxSize, false));
            lstArguments.Add(new ScriptArgument("ProhibitSendQuota", typeof(string), context, ProhibitSendQuota, false));
            lstArguments.Add(new ScriptArgument("ProhibitSendReceiveQuota", typeof(string), context, ProhibitSendReceiveQuota, false));
            lstArguments.Add(new ScriptArgument("IssueWarningQuota", typeof(string), context, IssueWarningQuota, false));
            lstArguments.Add(new ScriptArgument("RulesQuota", typeof(string), context, RulesQuota, false));
            lstArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            // Unlike the export activity, this one runs the 64-bit engine call regardless of the
            // current process bitness.
            Execute64bit(lstArguments, ExecutionEngineEnums.RunspaceType.rtNone
                , OutputType.Xml
                );
        }
    }

    ///<summary>This activity returns the email addresses assigned to a mailbox.</summary>
    ///
    public sealed class MailboxAddresses : ScriptActivity {

        ///<summary>The Email Address of the mailbox </summary>
        public InArgument<string> Email { get; set; }			
        public string Email_DisplayArg { get; set; }
        public InArgument<object> Email_Item { get; set; }
        public string Email_ItemProp { get; set; }	
	
        ///<summary>hidden output var for various types of output</summary>
        public OutArgument<string> OutPut_64 { get; set; }

        ///<summary>Captures the mailbox EmailAddresses attribute</summary>
        public OutArgument<IEnumerable<object>> EmailAddresses { get; set; }

        public MailboxAddresses() {
            DisplayName = ValnoLix.Activity_ResourceText.MailboxAddresses_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata) {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.MailboxAddresses_IP_Email_Label, Email_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context) {
            List<ScriptArgument> lstArguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            // input    
            lstArguments.Add(new ScriptArgument("Email", Email_ItemProp, typeof(string), Email.Get(context), Email.Direction.ToString(), true));
            AddLinkedOjbect("Email", Email_Item.Get(context));

            // output
            // temp hack to store cout in a variable using 64-bit engine
            lstArguments.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            // EmailAddresses comes back as a sequence of objects, so one mailbox can yield several
            // entries, or none.
            lstArguments.Add(new ScriptArgument("EmailAddresses", typeof(IEnumerable<object>), context, EmailAddresses, false));
            lstArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            Execute64bit(lstArguments, ExecutionEngineEnums.RunspaceType.rtNone
                , OutputType.Xml
                );
        }
    }

    ///<summary>This activity returns a list of Exchange 2010/2013 mailboxes that are larger than a specified size.</summary>
    ///
    public sealed class MailboxesLargerThanX : ScriptActivity {

        ///<summary>The size of the mailbox that you wish to compare against.</summary>
        public InArgument<double> MbxSize { get; set; }			
        public string MbxSize_DisplayArg { get; set; }
        public InArgument<object> MbxSize_Item { get; set; }
        public string MbxSize_ItemProp { get; set; }	
	
        ///<summary>hidden output var for various types of output</summary>
        public OutArgument<string> OutPut_64 { get; set; }

        ///<summary>A variable containing Mailboxes larger than the specified size</summary>
        public OutArgument<IEnumerable<object>> LargeMailboxes { get; set; }

        ///<summary>Stores the result set from x64 runspace exec</summary>
        public OutArgument<string> ResultString { get; set; }

        ///<summary>Stores the result in an object array from the x64 runspace exec"</summary>
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

        public MailboxesLargerThanX() {
            DisplayName = ValnoLix.Activity_ResourceText.MailboxesLargerThanX_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata) {
            base.CacheMetadata(metadata);
            // The required-field check reads the display argument of MbxSize even though the value
            // itself is a double. It confirms that something was entered, not that the number is
            // valid.
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.MailboxesLargerThanX_IP_MailboxSize_Label, MbxSize_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context) {
            List<ScriptArgument> lstArguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            // input    
            lstArguments.Add(new ScriptArgument("MbxSize", MbxSize_ItemProp, typeof(double), MbxSize.Get(context), MbxSize.Direction.ToString(), true));
            AddLinkedOjbect("MbxSize", MbxSize_Item.Get(context));

            // output
            // temp hack to store cout in a variable using 64-bit engine
            lstArguments.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            // The formatter limits each returned mailbox to DisplayName, Size and
            // StorageLimitStatus, in that order, so fields the script returns beyond these three
            // never reach LargeMailboxes.
            lstArguments.Add(new ScriptArgument("LargeMailboxes", typeof(IEnumerable<object>), context, LargeMailboxes, false,
                new ResultsFormatterDic(new string[] { "DisplayName", "Size", "StorageLimitStatus" }, "object")));
            lstArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            // ResultString and Results_x64 hold the raw run output as text and as objects,
            // separate from the formatted LargeMailboxes list.
            lstArguments.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
            lstArguments.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64, false));
            Execute64bit(lstArguments, ExecutionEngineEnums.RunspaceType.rtNone
                , OutputType.Xml
                );
        }
    }

    ///<summary>This activity returns a list of Exchange 2010/2013 mailboxes that have multiple email addresses associated.</summary>
    ///
    public sealed class MailboxesWithMultipleAddresses : ScriptActivity {

        ///<summary>The target database</summary>
        public InArgument<string> Database { get; set; }			
        public string Database_DisplayArg { get; set; }
        public InArgument<object> Database_Item { get; set; }
        public string Database_ItemProp { get; set; }	
	
        ///<summary>hidden output var for various types of output</summary>
        public OutArgument<string> OutPut_64 { get; set; }

        ///<summary>The objects containing the found mailboxes.</summary>
        public OutArgument<IEnumerable<object>> Mailboxes { get; set; }

        public MailboxesWithMultipleAddresses() {
            DisplayName = ValnoLix.Activity_ResourceText.MailboxesWithMultipleAddresses_DisplayName;
        }

        /// <summary>
        /// Only the base metadata is cached. Database is not checked as a required string, so the
        /// activity can be configured with it empty.
        /// </summary>
        protected override void CacheMetadata(NativeActivityMetadata metadata) {
            base.CacheMetadata(metadata);
        }

        protected override void Execute(NativeActivityContext context) {
            List<ScriptArgument> lstArguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            // input    
            lstArguments.Add(new ScriptArgument("Database", Database_ItemProp, typeof(string), Database.Get(context), Database.Direction.ToString(), true));
            AddLinkedOjbect("Database", Database_Item.Get(context));

            // output
            // temp hack to store cout in a variable using 64-bit engine
            lstArguments.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            lstArguments.Add(new ScriptArgument("Mailboxes", typeof(IEnumerable<object>), context, Mailboxes, false));
            lstArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            Execute64bit(lstArguments, ExecutionEngineEnums.RunspaceType.rtNone
                , OutputType.Xml
                );
        }
    }

    ///<summary>This activity retrieves detailed size and item count information for both the primary and archive folders of an Exchange mailbox.</summary>
    ///
    public sealed class MailboxFolderStatistics : ScriptActivity {

        ///<summary>The computer to access</summary>
        public InArgument<string> Computer { get; set; }			
        public string Computer_DisplayArg { get; set; }
        public InArgument<object> Computer_Item { get; set; }
        public string Computer_ItemProp { get; set; }	
	
        ///<summary>The email to access</summary>
        public InArgument<string> Email { get; set; }			
        public string Email_DisplayArg { get; set; }
        public InArgument<object> Email_Item { get; set; }
        public string Email_ItemProp { get; set; }	
	
        ///<summary>The 'file://' style URL pointing to the specified mailbox."</summary>
        [RequiredArgument]
        public InArgument<string> Folder { get; set; }

        ///<summary>hidden output var for various types of output</summary>
        public OutArgument<string> OutPut_64 { get; set; }

        ///<summary>The objects containing the specified mailbox folder information"</summary>
        public OutArgument<IEnumerable<object>> FolderStatistics { get; set; }

        ///<summary>Stores the result set from a x64 runspace exec</summary>
        public OutArgument<string> ResultString { get; set; }

        ///<summary>Stores the 64 bit result in an object array"</summary>
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

        public MailboxFolderStatistics() {
            DisplayName = ValnoLix.Activity_ResourceText.MailboxFolderStatistics_DisplayName;
        }

        /// <summary>
        /// No CacheMetadata override is shown for this activity, so Email is not validated at
        /// design time the way the other mailbox activities validate it. Computer is declared but
        /// never added to the argument list.
        /// </summary>
        protected override void Execute(NativeActivityContext context) {
            List<ScriptArgument> lstArguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            // input    
            lstArguments.Add(new ScriptArgument("Email", Email_ItemProp, typeof(string), Email.Get(context), Email.Direction.ToString(), true));
            AddLinkedOjbect("Email", Email_Item.Get(context));
            // Folder is passed with no item-property name and no linked object, so it can only
            // come from its own argument. It is the one input here enforced by [RequiredArgument]
            // rather than by a display-argument check.
            lstArguments.Add(new ScriptArgument("Folder", typeof(string), Folder.Get(context), Folder.Direction.ToString(), true));

            // output
            // temp hack to store cout in a variable using 64-bit engine
            lstArguments.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            lstArguments.Add(new ScriptArgument("FolderStatistics", typeof(IEnumerable<object>), context, FolderStatistics, false));
            lstArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            // The raw text and object results are returned next to FolderStatistics, which lets
            // callers read fields the typed list does not expose.
            lstArguments.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
            lstArguments.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64, false));
            Execute64bit(lstArguments, ExecutionEngineEnums.RunspaceType.rtNone
                , OutputType.Xml
                );
        }
    }

    ///<summary>This activity shows if forwarding (delivery) is configured on the specified mailbox and takes into account deliver and forward settings.</summary>
    ///
    public sealed class MailboxForwardingInformation : ScriptActivity {

        public MailboxForwardingInformation() {
            DisplayName = ValnoLix.Activity_ResourceText.MailboxForwardingInformation_DisplayName;
        }

    ///<summary>Email Address</summary>
        public InArgument<string> Email { get; set; }			
        public string Email_DisplayArg { get; set; }
        public InArgument<object> Email_Item { get; set; }
        public string Email_ItemProp { get; set; }	
	
    ///<summary>hidden output var for various types of output</summary>
        public OutArgument<string> OutPut_64 { get; set; }

    ///<summary>Specifies if forwarding is set on mailbox</summary>
        public OutArgument<string> IsMailboxForwarded { get; set; }

    ///<summary>Specifies the mailbox that is the target of the forwarding.</summary>
        public OutArgument<string> ForwardToName { get; set; }

    ///<summary>Specifies if mailbox is setup to deliverandforward.</summary>
        public OutArgument<string> DeliverandForward { get; set; }

        protected override void CacheMetadata(NativeActivityMetadata metadata) {
            base.CacheMetadata(metadata);
            // Email is the only required input, and forwarding state is reported as strings rather
            // than booleans.
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.MailboxForwardingInformation_IP_Email_Label, Email_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context) {
            List<ScriptArgument> lstArguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            // input    
            lstArguments.Add(new ScriptArgument("Email", Email_ItemProp, typeof(string), Email.Get(context), Email.Direction.ToString(), true));
            AddLinkedOjbect("Email", Email_Item.Get(context));

            // output
            // temp hack to store cout in a variable using 64-bit engine
            lstArguments.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            // The script-side name here is IsMailboxForwardedOffice365, while the bound property
            // is IsMailboxForwarded. The string is what links the value to the script, so it must
            // match the script's variable and not the property name.
            lstArguments.Add(new ScriptArgument("IsMailboxForwardedOffice365", typeof(string), context, IsMailboxForwarded, false));
            lstArguments.Add(new ScriptArgument("ForwardToName", typeof(string), context, ForwardToName, false));
            lstArguments.Add(new ScriptArgument("DeliverandForward", typeof(string), context, DeliverandForward, false));
            lstArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            // Xml output, as text output would bring back none of the outputs, which are all
            // typed as string.
            Execute64bit(lstArguments, ExecutionEngineEnums.RunspaceType.rtNone
                , OutputType.Xml
                );
        }
    }

    ///<summary>This activity shows for a specified mailbox, the users who have permissions on the folders within the mailbox.</summary>
    ///
    public sealed class MailboxPermissions : ScriptActivity {

        ///<summary>The Email Address of the mailbox in which to check permissions</summary>
        public InArgument<string> Email { get; set; }			
        public string Email_DisplayArg { get; set; }
        public InArgument<object> Email_Item { get; set; }
        public string Email_ItemProp { get; set; }	
	
        ///<summary>hidden output var for various types of output</summary>
        public OutArgument<string> OutPut_64 { get; set; }

        ///<summary>A variable for the entries returned</summary>
        public OutArgument<IEnumerable<object>> MailboxPermissionList { get; set; }

        ///<summary>A variable for the output ran in x64</summary>
        public OutArgument<string> ResultString { get; set; }

        ///<summary>A variable for the 64-bit results ran in x64"</summary>
        public OutArgument<IEnumerable<object>> Results_x64 { get; set; }

        public MailboxPermissions() {
            DisplayName = ValnoLix.Activity_ResourceText.MailboxPermissions_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata) {
            base.CacheMetadata(metadata);
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.MailboxPermissions_IP_Email_Label, Email_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context) {
            List<ScriptArgument> lstArguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            // input    
            lstArguments.Add(new ScriptArgument("Email", Email_ItemProp, typeof(string), Email.Get(context), Email.Direction.ToString(), true));
            AddLinkedOjbect("Email", Email_Item.Get(context));

            // output
            // temp hack to store cout in a variable using 64-bit engine
            lstArguments.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            lstArguments.Add(new ScriptArgument("MailboxPermissionList", typeof(IEnumerable<object>), context, MailboxPermissionList, false));
            lstArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            // ResultString and Results_x64 mirror the run output, while MailboxPermissionList
            // holds the entries themselves.
            lstArguments.Add(new ScriptArgument("ResultString", typeof(string), context, ResultString, false));
            lstArguments.Add(new ScriptArgument("Results_x64", typeof(IEnumerable<object>), context, Results_x64, false));
            Execute64bit(lstArguments, ExecutionEngineEnums.RunspaceType.rtNone
                , OutputType.Xml
                );
        }
    }

    ///<summary>This activity returns the size of a specified mailbox</summary>
    ///
    public sealed class GetMailboxSize : ScriptActivity {

        ///<summary>Email Address</summary>
        public InArgument<string> Email { get; set; }			
        public string Email_DisplayArg { get; set; }
        public InArgument<object> Email_Item { get; set; }
        public string Email_ItemProp { get; set; }	
	
        ///<summary>hidden output var for various types of output</summary>
        public OutArgument<string> OutPut_64 { get; set; }

        ///<summary>The value, in GB, of the MailboxSize parameter</summary>
        public OutArgument<string> MailboxSize { get; set; }

        public GetMailboxSize() {
            DisplayName = ValnoLix.Activity_ResourceText.GetMailboxSize_DisplayName;
        }

        protected override void CacheMetadata(NativeActivityMetadata metadata) {
            base.CacheMetadata(metadata);
            // Email is required. The size is reported as a string.
            ValidateRequiredString(metadata, ValnoLix.Activity_ResourceText.GetMailboxSize_IP_Email_Label, Email_DisplayArg);
        }

        protected override void Execute(NativeActivityContext context) {
            List<ScriptArgument> lstArguments = new List<ScriptArgument>();
            m_dicRunParameters.Clear();
            // input    
            lstArguments.Add(new ScriptArgument("Email", Email_ItemProp, typeof(string), Email.Get(context), Email.Direction.ToString(), true));
            AddLinkedOjbect("Email", Email_Item.Get(context));

            // output
            // temp hack to store cout in a variable using 64-bit engine
            lstArguments.Add(new ScriptArgument("OutPut_64", typeof(string), context, OutPut_64, false));
            lstArguments.Add(new ScriptArgument("MailboxSize", typeof(string), context, MailboxSize, false));
            lstArguments.Add(new ScriptArgument("Result", typeof(int), context, Result, false));
            // Xml output, as text output would bring back neither MailboxSize nor Result.
            Execute64bit(lstArguments, ExecutionEngineEnums.RunspaceType.rtNone
                , OutputType.Xml
                );
        }
    }
}
