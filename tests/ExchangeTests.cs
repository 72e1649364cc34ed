using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Xml.Linq;
using System.Xml.XPath;
using PolicyExecutionEngine.ResultsCache;
using PolicyExecutor;
using Xunit;

namespace PolicyExecutionEngine.Tests
{
    /// <summary>
    /// The Exchange server activities, run in the child PowerShell against the stand-in Exchange
    /// module (stubs/modules/Microsoft.Exchange.Management.PowerShell.E2010), whose organization
    /// each test seeds in its own folder (PEE_STANDIN_STATE). In a step and in its expected
    /// output, %F% stands for that folder.
    /// </summary>
    public class ExchangeTests
    {
        private const string OrgGuid = "2f6b1c0e-8d44-4a7e-9c1b-5e3a7d90f612";
        private const string SmithGuid = "0b1e7c52-3f6a-4d8e-a9b0-c4d2e1f30a11";
        private const string OldGuid = "7c9d2e41-5b3a-4f6e-8d7c-1a2b3c4d5e6f";

        /// <summary>
        /// The seeded server "here" carries this machine's name. %H% in steps and expected output
        /// is replaced by it.
        /// </summary>
        private static readonly string Server = Environment.MachineName;

        /// <summary>
        /// Declares the Pwd variable that CreateMailbox's Password="[Pwd]" refers to. Every
        /// ExchangeStep run gets it.
        /// </summary>
        private const string Password = "<Variable x:TypeArguments=\"p:Password\" Name=\"Pwd\"><Variable.Default><Literal x:TypeArguments=\"p:Password\"><p:Password PasswordValue=\"Secret#1\" /></Literal></Variable.Default></Variable>";

        /// <summary>
        /// Contoso: servers (this machine and EX2), databases DB1 (here; EDB file of 1.5 GB, 300 MB
        /// free, warning at 1 GB, no sending at 2 GB) and DB2 (on EX2), the mailboxes of John Smith
        /// (1331 MB in four folders, two addresses), Ann Wong (10 MB, own quotas, forwarded to John,
        /// out of office), Peter Old (disconnected), Bo Chen (on EX2, hidden from address lists), the
        /// group Sales, two address lists and the ESE defragmentation events of the Application log.
        /// </summary>
        private static string Seed()
        {
            string folder = PolicyRunner.TempFolder();
            // The child PowerShell reads the organization from the folder this variable names, so
            // it must be set before the policy runs. Each Seed points it at a fresh folder.
            Environment.SetEnvironmentVariable("PEE_STANDIN_STATE", folder);
            string edb = Path.Combine(folder, "DB1.edb");
            using (var file = File.Create(edb))
                file.SetLength(1536L * 1024 * 1024);
            // Serialized so the path goes into the JSON below already quoted and escaped.
            string db1 = JsonSerializer.Serialize(edb);
            Write(folder, "exchange/organization.json", $$"""{ "Name": "Contoso", "Guid": "{{OrgGuid}}", "Domain": "contoso.com" }""");
            Write(folder, "exchange/servers/here.json", $$"""{ "Name": "{{Server}}", "ServerRole": "Mailbox, ClientAccess, HubTransport" }""");
            Write(folder, "exchange/servers/EX2.json", """{ "Name": "EX2", "ServerRole": "Mailbox" }""");
            // AvailableNewMailboxSpace of 314,572,800 bytes is the FreeSpace of 300 MB. John
            // Smith's 1331 MB lies between the 1 GB warning and the 2 GB no-send quota, hence his
            // IssueWarning status.
            Write(folder, "exchange/databases/DB1.json", $$"""
                { "Name": "DB1", "Server": "{{Server}}", "EdbFilePath": {{db1}}, "AvailableNewMailboxSpace": 314572800,
                  "IssueWarningQuota": 1073741824, "ProhibitSendQuota": 2147483648 }
                """);
            Write(folder, "exchange/databases/DB2.json", $$"""{ "Name": "DB2", "Server": "EX2", "EdbFilePath": {{JsonSerializer.Serialize(Path.Combine(folder, "DB2.edb"))}} }""");
            // John Smith's four folders add up to 1,073,741,824 + 268,435,456 + 52,428,800 +
            // 1,048,576 = 1,395,654,656 bytes. That is 1331 MB, and 1331 / 1024 = 1.299805 GB.
            // They hold 120 + 30 + 40 + 10 = 200 items. These are the figures the size, statistics
            // and cache checks expect.
            Write(folder, "exchange/mailboxes/jsmith.json", $$"""
                { "Name": "John Smith", "Alias": "jsmith", "FirstName": "John", "LastName": "Smith", "Guid": "{{SmithGuid}}",
                  "EmailAddresses": [ "SMTP:jsmith@contoso.com", "smtp:john.smith@contoso.com", "X500:/o=Contoso/cn=jsmith" ],
                  "Database": "DB1", "WhenCreated": "2021-04-01T09:30:00",
                  "Folders": [ { "Name": "Inbox", "FolderPath": "/Inbox", "FolderType": "Inbox", "ItemsInFolder": 120, "FolderSize": 1073741824 },
                               { "Name": "Projects", "FolderPath": "/Inbox/Projects", "FolderType": "User Created", "ItemsInFolder": 30, "FolderSize": 268435456 },
                               { "Name": "Sent Items", "FolderPath": "/Sent Items", "FolderType": "SentItems", "ItemsInFolder": 40, "FolderSize": 52428800 },
                               { "Name": "Calendar", "FolderPath": "/Calendar", "FolderType": "Calendar", "ItemsInFolder": 10, "FolderSize": 1048576 } ],
                  "Permissions": [ { "User": "NT AUTHORITY\\SELF", "AccessRights": [ "FullAccess", "ReadPermission" ] },
                                   { "User": "CONTOSO\\awong", "AccessRights": [ "FullAccess" ] } ] }
                """);
            // Ann Wong's quotas are 4, 5 and 6 GB and her send and receive limits 10 MB and 25 MB.
            // GetMailboxQuotas reports them in GB: 10 / 1024 = 0.009766 and 25 / 1024 = 0.024414.
            // Her 10 MB also adds to John Smith's 1331 MB to give DB1's StoreSize of 1341 MB.
            Write(folder, "exchange/mailboxes/awong.json", """
                { "Name": "Ann Wong", "Alias": "awong", "EmailAddresses": [ "SMTP:awong@contoso.com" ], "Database": "DB1",
                  "UseDatabaseQuotaDefaults": false, "IssueWarningQuota": 4294967296, "ProhibitSendQuota": 5368709120,
                  "ProhibitSendReceiveQuota": 6442450944, "MaxSendSize": 10485760, "MaxReceiveSize": 26214400,
                  "ForwardingAddress": "John Smith", "DeliverToMailboxAndForward": true, "AutoReplyState": "Enabled",
                  "Folders": [ { "Name": "Inbox", "FolderPath": "/Inbox", "FolderType": "Inbox", "ItemsInFolder": 5, "FolderSize": 10485760 } ] }
                """);
            // Disconnected, so it is not counted in DB1's MailboxCount of 2 and not listed by
            // ListMailboxes. ConnectMailbox and DisconnectedMailboxes still find it.
            Write(folder, "exchange/mailboxes/pold.json", $$"""
                { "Name": "Peter Old", "Alias": "pold", "ExchangeGuid": "{{OldGuid}}", "EmailAddresses": [ "SMTP:pold@contoso.com" ],
                  "Database": "DB1", "DisconnectDate": "2024-03-01T08:00:00", "DisconnectReason": "Disabled" }
                """);
            // 209,715,200 bytes is 200 MB (0.195313 GB), over the 100 MB threshold of
            // MailboxesLargerThanX. Being hidden keeps her out of the address list's recipients.
            // Being on EX2 keeps her addresses out of this server's list.
            Write(folder, "exchange/mailboxes/bchen.json", """
                { "Name": "Bo Chen", "Alias": "bchen", "EmailAddresses": [ "SMTP:bchen@contoso.com", "smtp:bo@contoso.com" ], "Database": "DB2",
                  "HiddenFromAddressListsEnabled": true, "Folders": [ { "Name": "Inbox", "FolderPath": "/Inbox", "ItemsInFolder": 9, "FolderSize": 209715200 } ] }
                """);
            Write(folder, "exchange/groups/sales.json", """{ "Name": "Sales", "Alias": "sales", "EmailAddresses": [ "SMTP:sales@contoso.com" ], "OrganizationalUnit": "contoso.com/Groups", "Members": [ "jsmith" ] }""");
            Write(folder, "exchange/addresslists/default.json", """
                { "Name": "Default Global Address List",
                  "RecipientFilter": "((Alias -ne $null) -and ((RecipientType -eq 'UserMailbox') -or (RecipientType -eq 'MailUniversalDistributionGroup')))" }
                """);
            Write(folder, "exchange/addresslists/users.json", """{ "Name": "All Users", "RecipientFilter": "(RecipientType -eq 'UserMailbox')" }""");
            Write(folder, "eventlogs/Application.json", "{ \"Sources\": [ { \"Name\": \"ESE\" } ], \"Entries\": [ "
                + Defrag(1, 700, "2024-05-01T02:00:00", "is beginning a full pass on database " + db1) + ", "
                + Defrag(2, 701, "2024-05-02T03:00:00", "has completed a full pass on database " + db1) + ", "
                + Defrag(3, 703, "2024-05-10T04:30:00", "has completed the resumed pass on database " + db1) + ", "
                + Defrag(4, 701, "2024-06-01T01:00:00", "has completed a full pass on database \"/data/Other.edb\"") + " ] }");
            return folder;
        }

        /// <summary>
        /// The quotes of a serialized path are stripped so the message holds the bare path. The
        /// whole message is then serialized once as a JSON string.
        /// </summary>
        private static string Defrag(int index, int id, string time, string text) =>
            $$"""{ "Index": {{index}}, "EntryType": "Information", "InstanceId": {{id}}, "Source": "ESE", "TimeGenerated": "{{time}}", "Message": {{JsonSerializer.Serialize("MSExchangeIS (2204) Online defragmentation " + text.Replace("\"", ""))}} }""";

        private static void Write(string folder, string file, string text)
        {
            string path = Path.Combine(folder, file);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        private static string A(string name, string value) => $" {name}=\"{value}\" {name}_DisplayArg=\"{value}\"";

        /// <summary>Runs the steps in a policy of their own and checks that they succeeded.</summary>
        private static string Run(string folder, string variables, string steps)
        {
            // %F% in a step becomes the seeded folder before the policy file is written.
            var (exit, output) = PolicyRunner.Run(PolicyRunner.Write(folder, variables, steps.Replace("%F%", folder)));
            // The run's output is the failure message, so a failing step shows its log.
            Assert.True(exit == 0, output);
            return output;
        }

        /// <summary>
        /// Runs the step on a seeded organization; checks that the output holds expected and each
        /// "file|text" check: the state file (under exchange/ unless it starts with /) holds text
        /// (JSON compacted first).
        /// </summary>
        [Theory]
        [InlineData("<p:ConnectMailbox TypeName=\"ConnectMailbox\" Identity=\"Peter Old\" Identity_DisplayArg=\"Peter Old\" Database=\"DB1\" Database_DisplayArg=\"DB1\" User=\"CONTOSO\\pnew\" />",
            null, "mailboxes/pold.json|\"SamAccountName\":\"pnew\"", "mailboxes/pold.json|\"DisconnectDate\":null")]
        [InlineData("<p:CreateMailbox TypeName=\"CreateMailbox\" User=\"mlee\" User_DisplayArg=\"mlee\" FName=\"Mei\" LName=\"Lee\" UPN=\"mlee@contoso.com\" UPN_DisplayArg=\"mlee@contoso.com\" DB=\"DB1\" DB_DisplayArg=\"DB1\" OU=\"OU=Sales,DC=contoso,DC=com\" OU_DisplayArg=\"Sales\" MustChangePWD=\"True\" Password=\"[Pwd]\" Password_DisplayArg=\"[Pwd]\" />",
            "ResultString: Created the mailbox mlee@contoso.com of CN=Mei Lee,OU=Sales,DC=contoso,DC=com in DB1",
            "mailboxes/mlee.json|\"Name\":\"Mei Lee\",\"Alias\":\"mlee\",\"DisplayName\":\"Mei Lee\",\"FirstName\":\"Mei\",\"LastName\":\"Lee\",\"SamAccountName\":\"mlee\",\"UserPrincipalName\":\"mlee@contoso.com\",\"EmailAddresses\":[\"SMTP:mlee@contoso.com\"],\"Database\":\"DB1\",\"OrganizationalUnit\":\"contoso.com/Sales\"",
            "mailboxes/mlee.json|\"ResetPasswordOnNextLogon\":true")]
        [InlineData("<p:DeleteMailbox TypeName=\"DeleteMailbox\" Email=\"john.smith@contoso.com\" Email_DisplayArg=\"john.smith@contoso.com\" />",
            "ResultString: Removed the mailbox jsmith@contoso.com (contoso.com/Users/John Smith)", "mailboxes/jsmith.json|\"DisconnectReason\":\"Disabled\"")]
        [InlineData("<p:DisableOOF TypeName=\"DisableOOF\" Email=\"awong@contoso.com\" Email_DisplayArg=\"awong@contoso.com\" />", null, "mailboxes/awong.json|\"AutoReplyState\":\"Disabled\"")]
        [InlineData("<p:EnableOOF TypeName=\"EnableOOF\" Email=\"jsmith\" Email_DisplayArg=\"jsmith\" />", null, "mailboxes/jsmith.json|\"AutoReplyState\":\"Enabled\"")]
        [InlineData("<p:DisconnectedMailboxes TypeName=\"DisconnectedMailboxes\" ServerName=\"\" Database=\"DB1\" Database_DisplayArg=\"DB1\" />",
            "DisconnectedMailboxesList: @{DisplayName=Peter Old; MailboxGuid=" + OldGuid + "; Database=DB1; DisconnectDate=2024-03-01T08:00:00; DisconnectReason=Disabled}\n   DisconnectedMailboxesListCount: 1\n")]
        [InlineData("<p:EmailAddressOwner TypeName=\"EmailAddressOwner\" Email=\"john.smith@contoso.com\" Email_DisplayArg=\"john.smith@contoso.com\" />",
            "DistinguishedName: CN=John Smith,CN=Users,DC=contoso,DC=com\n   EmailAddresses: SMTP:jsmith@contoso.com, smtp:john.smith@contoso.com, X500:/o=Contoso/cn=jsmith\n"
            + "   FirstName: John\n   LastName: Smith\n   Identity: contoso.com/Users/John Smith\n   OrganizationalUnit: contoso.com/Users\n"
            + "   SamAccountName: jsmith\n   RecipientType: UserMailbox\n   WhenCreated: 04/01/2021 09:30:00\n")]
        [InlineData("<p:Exchange2007LastOnlineDefragTime TypeName=\"Exchange2007LastOnlineDefragTime\" Database=\"DB1\" Database_DisplayArg=\"DB1\" />", "LastDefragDateTime: 5/10/2024 4:30:00")]
        [InlineData("<p:Exchange2010DatabaseFreeSpace TypeName=\"Exchange2010DatabaseFreeSpace\" Database=\"DB1\" Database_DisplayArg=\"DB1\" DomainController=\"dc1.contoso.com\" DomainController_DisplayArg=\"dc1\" />", "FreeSpace: 300\n")]
        [InlineData("<p:ExchangeDatabaseCircularLogging TypeName=\"ExchangeDatabaseCircularLogging\" Database=\"DB1\" Database_DisplayArg=\"DB1\" EnableDisable=\"Enable\" />", null, "databases/DB1.json|\"CircularLoggingEnabled\":true")]
        [InlineData("<p:ExchangeDatabaseMountDismount TypeName=\"ExchangeDatabaseMountDismount\" Database=\"DB1\" Database_DisplayArg=\"DB1\" MountDismount=\"Dismount\" />", null, "databases/DB1.json|\"Mounted\":false")]
        [InlineData("<p:ExchangeDatabasePath TypeName=\"ExchangeDatabasePath\" Computer=\"%H%\" Database=\"DB1\" Database_DisplayArg=\"DB1\" />", "Path: %F%/DB1.edb\n")]
        [InlineData("<p:ExchangeDatabaseSize TypeName=\"ExchangeDatabaseSize\" Computer=\"\" Database=\"DB1\" Database_DisplayArg=\"DB1\" />", "Size: 1.5 GB (1,610,612,736 bytes)\n   Size_MB: 1536\n")]
        [InlineData("<p:ExchangeDatabaseStatistics TypeName=\"ExchangeDatabaseStatistics\" Database=\"DB1\" Database_DisplayArg=\"DB1\" />", "MailboxCount: 2\n   StoreSize: 1341 MB\n")]
        [InlineData("<p:Export2010MailboxToPST TypeName=\"Export2010MailboxToPST\" Mailbox=\"jsmith@contoso.com\" Mailbox_DisplayArg=\"jsmith\" IncludeFldrs=\"#Inbox#/*\" ExcludeFldrs=\"Inbox\" Filter=\"\" Path=\"%F%/jsmith.pst\" Path_DisplayArg=\"jsmith.pst\" />",
            "ExportRequest: @{Name=MailboxExport; Mailbox=jsmith; FilePath=%F%/jsmith.pst; Status=Completed}",
            "/jsmith.pst|\"Folders\":[{\"Name\":\"Projects\",\"FolderPath\":\"/Inbox/Projects\",\"FolderType\":\"User Created\",\"ItemsInFolder\":30,\"FolderSize\":268435456}]}",
            "exportrequests/jsmith-MailboxExport.json|\"Status\":\"Completed\"")]
        [InlineData("<p:GetEmailAddresses TypeName=\"GetEmailAddresses\" Computer=\"%H%\" />", "EmailAddresses: awong@contoso.com, john.smith@contoso.com, jsmith@contoso.com\n")]
        [InlineData("<p:GetMailboxQuotas TypeName=\"GetMailboxQuotas\" Email=\"awong\" Email_DisplayArg=\"awong\" />",
            "MailboxDisplayName: Ann Wong\n   MaxReceiveSize: 0.024414\n   MaxSendSize: 0.009766\n   MailboxSize: 0.009766\n   ProhibitSendQuota: 5\n   ProhibitSendReceiveQuota: 6\n   IssueWarningQuota: 4\n   RulesQuota: 0.000061\n")]
        [InlineData("<p:GetMailboxQuotas TypeName=\"GetMailboxQuotas\" Email=\"jsmith\" Email_DisplayArg=\"jsmith\" />", "MaxReceiveSize: -1\n   MaxSendSize: -1\n")]
        [InlineData("<p:GetMailboxSize TypeName=\"GetMailboxSize\" Email=\"jsmith@contoso.com\" Email_DisplayArg=\"jsmith\" />", "MailboxSize: 1.299805\n")]
        [InlineData("<p:GlobalAddressListRecipients TypeName=\"GlobalAddressListRecipients\" GALName=\"Default Global Address List\" GALName_DisplayArg=\"Default\" />",
            "Recipients: @{Name=Ann Wong; DisplayName=Ann Wong; PrimarySmtpAddress=awong@contoso.com; RecipientType=UserMailbox}, @{Name=John Smith; DisplayName=John Smith; PrimarySmtpAddress=jsmith@contoso.com; RecipientType=UserMailbox}, "
            + "@{Name=Sales; DisplayName=Sales; PrimarySmtpAddress=sales@contoso.com; RecipientType=MailUniversalDistributionGroup}\n")]
        [InlineData("<p:GlobalAddressLists TypeName=\"GlobalAddressLists\" Computer=\"\" />", "GlobalAddressListNames: All Users, Default Global Address List\n")]
        [InlineData("<p:ListMailboxes TypeName=\"ListMailboxes\" Computer=\"\" />",
            "Mailboxes: @{Name=Ann Wong; Alias=awong; PrimarySmtpAddress=awong@contoso.com; Database=DB1; ServerName=%H%}, @{Name=Bo Chen; Alias=bchen; PrimarySmtpAddress=bchen@contoso.com; Database=DB2; ServerName=EX2}, "
            + "@{Name=John Smith; Alias=jsmith; PrimarySmtpAddress=jsmith@contoso.com; Database=DB1; ServerName=%H%}\n")]
        [InlineData("<p:MailboxAddresses TypeName=\"MailboxAddresses\" Email=\"bo@contoso.com\" Email_DisplayArg=\"bo\" />", "EmailAddresses: SMTP:bchen@contoso.com, smtp:bo@contoso.com\n")]
        [InlineData("<p:MailboxFolderStatistics TypeName=\"MailboxFolderStatistics\" Email=\"jsmith\" Folder=\"Inbox\" />",
            "FolderStatistics: @{Name=Inbox; FolderPath=/Inbox; FolderType=Inbox; ItemsInFolder=120; FolderSize=1 GB (1,073,741,824 bytes)}, @{Name=Projects; FolderPath=/Inbox/Projects; FolderType=User Created; ItemsInFolder=30; FolderSize=256 MB (268,435,456 bytes)}\n")]
        [InlineData("<p:MailboxForwardingInformation TypeName=\"MailboxForwardingInformation\" Email=\"awong@contoso.com\" Email_DisplayArg=\"awong\" />",
            "IsMailboxForwardedOffice365: True\n   ForwardToName: John Smith\n   DeliverandForward: True\n")]
        [InlineData("<p:MailboxPermissions TypeName=\"MailboxPermissions\" Email=\"jsmith\" Email_DisplayArg=\"jsmith\" />",
            "MailboxPermissionList: @{User=NT AUTHORITY\\SELF; AccessRights=FullAccess, ReadPermission; IsInherited=False; Deny=False}, @{User=CONTOSO\\awong; AccessRights=FullAccess; IsInherited=False; Deny=False}\n")]
        [InlineData("<p:MailboxesLargerThanX TypeName=\"MailboxesLargerThanX\" MbxSize=\"100\" MbxSize_DisplayArg=\"100\" />",
            "LargeMailboxes: @{DisplayName=John Smith; Size=1331 MB; StorageLimitStatus=IssueWarning}, @{DisplayName=Bo Chen; Size=200 MB; StorageLimitStatus=NoChecking}\n")]
        [InlineData("<p:MailboxesWithMultipleAddresses TypeName=\"MailboxesWithMultipleAddresses\" Database=\"DB1\" />",
            "Mailboxes: @{Name=John Smith; PrimarySmtpAddress=jsmith@contoso.com; EmailAddresses=jsmith@contoso.com, john.smith@contoso.com}\n")]
        [InlineData("<p:RemoveForwardingAddress TypeName=\"RemoveForwardingAddress\" MailboxName=\"Ann Wong\" MailboxName_DisplayArg=\"Ann Wong\" />", null,
            "mailboxes/awong.json|\"ForwardingAddress\":null", "mailboxes/awong.json|\"DeliverToMailboxAndForward\":false")]
        [InlineData("<p:SetForwardingAddress TypeName=\"SetForwardingAddress\" MailboxName=\"jsmith\" MailboxName_DisplayArg=\"jsmith\" EmailAddress=\"john@fabrikam.com\" EmailAddress_DisplayArg=\"john@fabrikam.com\" />", null,
            "mailboxes/jsmith.json|\"ForwardingSmtpAddress\":\"smtp:john@fabrikam.com\"")]
        public void ExchangeStep(string step, string expected, params string[] checks)
        {
            string folder = Seed();
            // Line ends become "\n" so the multi-line expected strings match on any platform.
            string output = Run(folder, Password, step.Replace("%H%", Server)).Replace("\r\n", "\n");

            if (expected != null)
                Assert.True(output.Contains(expected.Replace("%F%", folder).Replace("%H%", Server)), output);
            foreach (string check in checks)
                PolicyRunner.CheckStateFile(folder, check.StartsWith("/") ? check.Substring(1) : "exchange/" + check);
        }

        /// <summary>
        /// The results cache reads CollectExchangeMailboxes' task: its Organization, ServerDetails and
        /// Mailbox elements, keyed by the handlers' own selectors.
        /// </summary>
        [Fact]
        public void CollectExchangeMailboxesGivesTheResultsCacheTheOrganizationServerAndMailboxes()
        {
            string output = Run(Seed(), "", "<p:CollectExchangeMailboxes TypeName=\"CollectExchangeMailboxes\" />");

            Assert.Contains("Organization: @{Name=Contoso; Guid=" + OrgGuid + "}", output);
            // The role flags follow the ServerRole "Mailbox, ClientAccess, HubTransport" of this
            // machine's server.
            Assert.Contains("ServerDetails: @{OrganizationGuid=" + OrgGuid + "; MailboxRole=True; ClientAccessRole=True; HubTransportRole=True; EdgeTransportRole=False; UnifiedMessagingRole=False}", output);
            // ToXml gathers the run's results, and only the CollectExchangeMailboxes task is read
            // from them.
            var task = XElement.Parse(InteractiveProxy.PolicyResultsHandler.ToXml("Test")).XPathSelectElement("task[@name=\"CollectExchangeMailboxes\"]");
            string[] Keys(BaseCacheHandler handler) => task.XPathSelectElements(handler.XPathExpression).Select(handler.KeySelector).ToArray();
            // The organization and the server details are keyed by the organization Guid. A
            // mailbox is keyed by its own Guid followed by the organization Guid.
            Assert.Equal(new[] { OrgGuid }, Keys(new ResultsCache.CollectExchangeMailBoxes.Organization()));
            Assert.Equal(new[] { OrgGuid }, Keys(new ResultsCache.CollectExchangeMailBoxes.ServerDetails()));
            string[] mailboxes = Keys(new ResultsCache.CollectExchangeMailBoxes.MailBox());
            Assert.Equal(3, mailboxes.Length);
            Assert.Contains(SmithGuid + OrgGuid, mailboxes);
            Assert.Contains(OldGuid + OrgGuid, mailboxes);
            var smith = task.XPathSelectElements("outputArgs/Mailbox").Single(m => (string)m.Attribute("Guid") == SmithGuid);
            Assert.Equal("jsmith@contoso.com|1.3 GB (1,395,654,656 bytes)|200|IssueWarning",
                string.Join("|", new[] { "EmailAddress", "MailboxSize", "MailboxEntries", "StorageLimitStatus" }.Select(a => (string)smith.Attribute(a))));
            // The seeded disconnect time 2024-03-01T08:00:00 comes back as 2024/03/01 08:00:00.
            Assert.Equal("2024/03/01 08:00:00", (string)task.XPathSelectElements("outputArgs/Mailbox").Single(m => (string)m.Attribute("Guid") == OldGuid).Attribute("DisconnectedDate"));
        }

        [Fact]
        public void DistributionListExistsIsAPlaceholderThatRunsNothing()
        {
            string output = Run(Seed(), "", "<p:DistributionListExists TypeName=\"DistributionListExists\" />");

            // The step's display name never appears, so nothing ran for it.
            Assert.DoesNotContain("Distribution List Exists", output);
        }

        [Fact]
        public void DeletingAMailboxThatDoesNotExistFails()
        {
            string folder = Seed();
            var (exit, output) = PolicyRunner.Run(PolicyRunner.Write(folder, "", "<p:DeleteMailbox TypeName=\"DeleteMailbox\" Email=\"nobody@contoso.com\" Email_DisplayArg=\"nobody@contoso.com\" />"));

            Assert.Equal(1, exit);
            Assert.Contains("Delete Mailbox = Failed", output);
            // The message names the object as given and this machine as the server.
            Assert.Contains("The operation couldn't be performed because object 'nobody@contoso.com' couldn't be found on '" + Server + "'.", output);
        }

        /// <summary>
        /// A child-PowerShell step in a loop, its input linked to the item: each pass reads its own
        /// mailbox (the child's block binds the linked values) and hands back its own outputs.
        /// </summary>
        [Fact]
        public void GetMailboxSizeInALoopOverListMailboxesReadsEachItemsMailbox()
        {
            // Email is empty. Each pass takes the Alias of the loop's item through Email_Item and
            // Email_ItemProp.
            string output = Run(Seed(), "<Variable x:TypeArguments=\"scg:IEnumerable(x:Object)\" Name=\"Mailboxes\" /><Variable x:TypeArguments=\"x:Object\" Name=\"Item\" />",
                "<p:ListMailboxes TypeName=\"ListMailboxes\" Computer=\"\" Mailboxes=\"[Mailboxes]\" />"
                + "<p:ForEachLoop TypeName=\"ForEachLoop\" CollectionName=\"[Mailboxes]\" CollectionDisplayName=\"Mailboxes\" ItemValue=\"[Item]\"><p:ForEachLoop.Each><p:ForEachSequence><p:ForEachSequence.Activities>"
                + "<p:GetMailboxSize TypeName=\"GetMailboxSize\" Email=\"\" Email_DisplayArg=\"Item.Alias\" Email_Item=\"[Item]\" Email_ItemProp=\"Alias\" />"
                + "</p:ForEachSequence.Activities></p:ForEachSequence></p:ForEachLoop.Each></p:ForEachLoop>");

            // Sizes in GB, in ListMailboxes' order by name: Ann Wong 10 MB (0.009766), Bo Chen 200
            // MB (0.195313), John Smith 1331 MB (1.299805). Three equal values would mean the link
            // was not bound anew for each pass.
            Assert.Equal(new[] { "0.009766", "0.195313", "1.299805" }, output.Split('\n').Where(l => l.Contains("MailboxSize: ")).Select(l => l.Split(": ")[1].Trim()).ToArray());
        }
    }
}
