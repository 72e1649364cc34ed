using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Xml.Linq;
using System.Xml.XPath;
using Xunit;

namespace PolicyExecutionEngine.Tests
{
    /// <summary>
    /// The Active Directory, DNS server and group policy activities, run against the stand-in
    /// modules ActiveDirectory, DnsServer and GroupPolicy (and Add-/Remove-Computer), whose state
    /// each test seeds in its own folder (PEE_STANDIN_STATE): the domain contoso.com with two
    /// domain controllers, a few users, groups and computers, two DNS zones and two GPOs. The DNS
    /// client activities work on this machine. In a step, %F% stands for the folder.
    /// </summary>
    public class DomainServicesTests
    {
        private const string AdminPassword = "Adm1n!pass";

        private const string Passwords = "<Variable x:TypeArguments=\"p:Password\" Name=\"Pw\"><Variable.Default><Literal x:TypeArguments=\"p:Password\">"
            + "<p:Password PasswordValue=\"" + AdminPassword + "\" /></Literal></Variable.Default></Variable>"
            + "<Variable x:TypeArguments=\"x:String\" Name=\"DcType\" Default=\"DC\" />";

        private const string DirectorySeed = """
            {"Domain":{"DNSRoot":"contoso.com","NetBIOSName":"CONTOSO","DomainMode":"Windows2016Domain","DomainSID":"S-1-5-21-1-2-3",
             "PDCEmulator":"dc1.contoso.com","RIDMaster":"dc1.contoso.com","InfrastructureMaster":"dc2.contoso.com"},
             "Forest":{"ForestMode":"Windows2016Forest","SchemaMaster":"dc1.contoso.com","DomainNamingMaster":"dc1.contoso.com"},
             "DomainControllers":[
              {"Name":"DC1","HostName":"dc1.contoso.com","IPv4Address":"10.0.0.1","Site":"HQ","OperatingSystem":"Windows Server 2019 Datacenter",
               "OperatingSystemVersion":"10.0 (17763)","IsGlobalCatalog":true,"HighestCommittedUSN":41200,"ClockOffsetSeconds":0},
              {"Name":"DC2","HostName":"dc2.contoso.com","IPv4Address":"10.0.1.1","Site":"Branch","OperatingSystem":"Windows Server 2016 Standard",
               "OperatingSystemVersion":"10.0 (14393)","IsGlobalCatalog":false,"HighestCommittedUSN":39950,"ClockOffsetSeconds":300}],
             "ReplicationLinks":[
              {"Server":"dc1.contoso.com","Partner":"dc2.contoso.com","Partition":"DC=contoso,DC=com","LastReplicationAttempt":"2024-05-01T10:00:00Z",
               "LastReplicationSuccess":"2024-05-01T10:00:00Z","LastReplicationResult":0,"ConsecutiveReplicationFailures":0},
              {"Server":"dc2.contoso.com","Partner":"dc1.contoso.com","Partition":"DC=contoso,DC=com","LastReplicationAttempt":"2024-05-01T10:05:00Z",
               "LastReplicationSuccess":"2024-04-30T08:00:00Z","LastReplicationResult":8453,"ConsecutiveReplicationFailures":3}],
             "ReplicationQueue":[{"Server":"dc2.contoso.com","Partner":"dc1.contoso.com","Partition":"DC=contoso,DC=com","OperationType":"Sync","EnqueueTime":"2024-05-01T10:06:00Z"}],
             "Trusts":[{"Target":"fabrikam.com","Direction":"Bidirectional","TrustType":"Uplevel"}],
             "Objects":[
              {"DistinguishedName":"CN=Users,DC=contoso,DC=com","ObjectClass":"container","Name":"Users"},
              {"DistinguishedName":"CN=Computers,DC=contoso,DC=com","ObjectClass":"container","Name":"Computers"},
              {"DistinguishedName":"OU=Sales,DC=contoso,DC=com","ObjectClass":"organizationalUnit","Name":"Sales"},
              {"DistinguishedName":"CN=Sites,CN=Configuration,DC=contoso,DC=com","ObjectClass":"container","Name":"Sites"},
              {"DistinguishedName":"CN=HQ,CN=Sites,CN=Configuration,DC=contoso,DC=com","ObjectClass":"site","Name":"HQ","Description":"Head office"},
              {"DistinguishedName":"CN=Branch,CN=Sites,CN=Configuration,DC=contoso,DC=com","ObjectClass":"site","Name":"Branch"},
              {"DistinguishedName":"CN=Administrator,CN=Users,DC=contoso,DC=com","ObjectClass":"user","Name":"Administrator","SamAccountName":"Administrator",
               "SID":"S-1-5-21-1-2-3-500","Enabled":true,"PasswordHash":"%HASH%"},
              {"DistinguishedName":"CN=Ann Lee,OU=Sales,DC=contoso,DC=com","ObjectClass":"user","Name":"Ann Lee","SamAccountName":"alee","SID":"S-1-5-21-1-2-3-1101",
               "Enabled":true,"LockedOut":true,"LogonCount":7,"pwdLastSet":133000000000000000},
              {"DistinguishedName":"CN=Bob Ray,OU=Sales,DC=contoso,DC=com","ObjectClass":"user","Name":"Bob Ray","SamAccountName":"bray","SID":"S-1-5-21-1-2-3-1102",
               "Enabled":false,"AccountExpirationDate":"2020-01-01T00:00:00"},
              {"DistinguishedName":"CN=Sales Team,OU=Sales,DC=contoso,DC=com","ObjectClass":"group","Name":"Sales Team","SamAccountName":"SalesTeam","GroupScope":"Global",
               "GroupCategory":"Security","SID":"S-1-5-21-1-2-3-1103","Member":["CN=Ann Lee,OU=Sales,DC=contoso,DC=com"]},
              {"DistinguishedName":"CN=All Staff,CN=Users,DC=contoso,DC=com","ObjectClass":"group","Name":"All Staff","SamAccountName":"AllStaff","GroupScope":"Universal",
               "GroupCategory":"Security","SID":"S-1-5-21-1-2-3-1104","Member":["CN=Sales Team,OU=Sales,DC=contoso,DC=com"]},
              {"DistinguishedName":"CN=Newsletter,CN=Users,DC=contoso,DC=com","ObjectClass":"group","Name":"Newsletter","SamAccountName":"Newsletter","GroupScope":"Universal",
               "GroupCategory":"Distribution","SID":"S-1-5-21-1-2-3-1105","Member":["CN=Ann Lee,OU=Sales,DC=contoso,DC=com"]},
              {"DistinguishedName":"CN=APP1,CN=Computers,DC=contoso,DC=com","ObjectClass":"computer","Name":"APP1","SamAccountName":"APP1$","DNSHostName":"app1.contoso.com",
               "OperatingSystem":"Windows Server 2012 R2 Standard","SID":"S-1-5-21-1-2-3-1106"},
              {"DistinguishedName":"CN=WS1,CN=Computers,DC=contoso,DC=com","ObjectClass":"computer","Name":"WS1","SamAccountName":"WS1$","DNSHostName":"ws1.contoso.com",
               "OperatingSystem":"Windows 10 Pro","SID":"S-1-5-21-1-2-3-1107"},
              {"DistinguishedName":"CN=DC1,OU=Domain Controllers,DC=contoso,DC=com","ObjectClass":"computer","Name":"DC1","SamAccountName":"DC1$",
               "DNSHostName":"dc1.contoso.com","OperatingSystem":"Windows Server 2019 Datacenter","SID":"S-1-5-21-1-2-3-1000"}]}
            """;

        private const string Zone = """
            {"ZoneName":"contoso.com","ZoneType":"Primary","IsDsIntegrated":true,"IsReverseLookupZone":false,"Aging":false,
             "Records":[{"HostName":"www","RecordType":"A","IPv4Address":"10.0.0.5"},{"HostName":"@","RecordType":"MX","MailExchange":"mail.contoso.com.","Preference":10}]}
            """;

        private static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        private const string KioskId = "5c2d9e71-3a4b-4c8d-9e0f-1a2b3c4d5e6f";

        private static string Gpo(string id, string name, string settings) =>
            "{\"DisplayName\":\"" + name + "\",\"Id\":\"" + id + "\",\"GpoStatus\":\"AllSettingsEnabled\",\"Description\":\"\",\"CreationTime\":\"2024-01-01T09:00:00\","
            + "\"ModificationTime\":\"2024-02-01T09:00:00\",\"Settings\":{" + settings + "}}";

        /// <summary>A new state folder holding the domain, the DNS server and the GPOs (and a backup of the Kiosk GPO).</summary>
        private static string Seed()
        {
            string folder = PolicyRunner.TempFolder();
            Environment.SetEnvironmentVariable("PEE_STANDIN_STATE", folder);
            void write(string file, string text)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(folder, file)));
                File.WriteAllText(Path.Combine(folder, file), text);
            }
            write("activedirectory.json", DirectorySeed.Replace("%HASH%", Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(AdminPassword)))));
            write("dnsserver/zones/contoso.com.json", Zone);
            write("dnsserver/zones/0.0.10.in-addr.arpa.json", "{\"ZoneName\":\"0.0.10.in-addr.arpa\",\"ZoneType\":\"Primary\",\"IsReverseLookupZone\":true,\"Records\":[]}");
            write("grouppolicy/contoso.com/31b2f340-016d-11d2-945f-00c04fb984f9.json", Gpo("31b2f340-016d-11d2-945f-00c04fb984f9", "Default Domain Policy", "\"MinimumPasswordLength\":7"));
            write("grouppolicy/contoso.com/" + KioskId + ".json", Gpo(KioskId, "Kiosk", "\"ScreenSaverTimeout\":600"));
            write("backups/{0a1b2c3d-0000-4000-8000-000000000001}/bkupInfo.xml", "<BackupInst><GPOGuid>{" + KioskId + "}</GPOGuid><GPODomain>contoso.com</GPODomain>"
                + "<GPODisplayName>Kiosk</GPODisplayName><ID>{0a1b2c3d-0000-4000-8000-000000000001}</ID><BackupTime>2024-03-01T09:00:00</BackupTime><Comment /></BackupInst>");
            write("backups/{0a1b2c3d-0000-4000-8000-000000000001}/gpo.json", Gpo(KioskId, "Kiosk", "\"ScreenSaverTimeout\":300"));
            return folder;
        }

        /// <summary>An input with its design-time text.</summary>
        private static string A(string name, string value) => " " + name + "=\"" + value + "\" " + name + "_DisplayArg=\"" + value + "\"";

        private static string Step(string type, params string[] inputs) => "<p:" + type + " TypeName=\"" + type + "\"" + string.Concat(inputs) + " />";

        private static string Sales(string name) => "CN=" + name + ",OU=Sales,DC=contoso,DC=com";

        private static object[] Row(string step, string expected, params string[] checks) => new object[] { step, expected, checks };

        /// <summary>
        /// Runs the steps in a policy of their own; checks that they succeeded, that the output
        /// holds each line of expected, and each check: "@name|attribute|json" (the directory
        /// object with that distinguished name, name or former name has the attribute with that
        /// value; json empty: the attribute is missing), or "file|text" (the state file holds
        /// text, JSON compacted first, or with "!text" does not; a * in the path takes every
        /// file of that name below it).
        /// </summary>
        private static void RunStep(string folder, string steps, string expected, string[] checks)
        {
            var (exit, output) = PolicyRunner.Run(PolicyRunner.Write(folder, Passwords, steps.Replace("%F%", folder)));

            Assert.True(exit == 0, output);
            foreach (string line in (expected ?? "").Split('\n', StringSplitOptions.RemoveEmptyEntries))
                Assert.True(output.Contains(line), "Not found: " + line + "\n" + output);
            foreach (string check in checks)
            {
                string[] part = check.Split('|');
                if (part[0].StartsWith("@"))
                {
                    JsonElement o = JsonDocument.Parse(File.ReadAllText(Path.Combine(folder, "activedirectory.json"))).RootElement.GetProperty("Objects").EnumerateArray()
                        .First(e => new[] { "DistinguishedName", "Name", "msDS-LastKnownRDN" }.Any(n => e.TryGetProperty(n, out var v) && v.ToString() == part[0].Substring(1)));
                    Assert.Equal(part[2], o.TryGetProperty(part[1], out var value) ? JsonSerializer.Serialize(value, Json) : "");
                    continue;
                }
                string path = Path.Combine(folder, part[0]), text = part[1];
                var files = path.Contains('*') ? Directory.GetFiles(path.Substring(0, path.IndexOf('*')), Path.GetFileName(path), SearchOption.AllDirectories) : new[] { path };
                string content = string.Concat(files.Select(f => f.EndsWith(".json") ? JsonSerializer.Serialize(JsonDocument.Parse(File.ReadAllText(f)).RootElement, Json) : File.ReadAllText(f)));
                if (text.StartsWith("!"))
                    Assert.DoesNotContain(text.Substring(1), content);
                else
                    Assert.Contains(text, content);
            }
        }

        public static IEnumerable<object[]> DirectorySteps()
        {
            const string d = " Domain=\"contoso.com\" Domain_DisplayArg=\"contoso.com\"";
            string machine = Environment.MachineName;
            string join = Step("JoinDomain", d, A("DomainUser", "CONTOSO\\Administrator"), " DomPassword=\"[Pw]\" DomPassword_DisplayArg=\"[Pw]\"", A("OrgUnit", "Sales"));
            string allDcs = " DSAType=\"All\" ErrorsOnly=\"False\"";
            return new[]
            {
                Row(Step("AdUserExists", A("CommonName", "Ann Lee"), A("Domain", "DC=contoso, DC=com"), A("OrgUnit", "Sales")), "Conditional: True"),
                Row(Step("AdGroupExists", A("CommonName", "All Staff"), d, A("OrgUnit", "OU=Sales")), "Conditional: False"),
                Row(Step("AddADGroupMember", A("UserCN", "Bob Ray"), A("GroupCN", "All Staff"), d), null,
                    "@All Staff|Member|[\"CN=Sales Team,OU=Sales,DC=contoso,DC=com\",\"" + Sales("Bob Ray") + "\"]"),
                Row(Step("CreateADComputer", A("ComputerName", "APP2"), d), null, "@CN=APP2,CN=Computers,DC=contoso,DC=com|SamAccountName|\"APP2$\""),
                Row(Step("CreateADUser", A("UserName", "Carl Day"), d, A("samAccountName", "cday"), A("OrgUnit", "Sales"), A("JobTitle", "Clerk"), A("Company", "Contoso"),
                    A("HomeFolderPath", "\\\\fs\\home\\cday")), null,
                    "@" + Sales("Carl Day") + "|UserPrincipalName|\"cday@contoso.com\"", "@Carl Day|Title|\"Clerk\"", "@Carl Day|HomeDirectory|\"\\\\\\\\fs\\\\home\\\\cday\"", "@Carl Day|Enabled|false"),
                Row(Step("CreateSite", A("Site", "Lab"), " Servers=\"True\" NTDS=\"True\""), null, "@CN=Servers,CN=Lab,CN=Sites,CN=Configuration,DC=contoso,DC=com|ObjectClass|\"serversContainer\"",
                    "@CN=NTDS Site Settings,CN=Lab,CN=Sites,CN=Configuration,DC=contoso,DC=com|ObjectClass|\"nTDSSiteSettings\""),
                Row(Step("CurrentDomainController", A("Computer", "localhost")),
                    "Name: dc1.contoso.com\nIPAddress: 10.0.0.1\nSiteName: HQ\nOSVersion: Windows Server 2019 Datacenter 10.0 (17763)\nRoles: PDCEmulator, RIDMaster, SchemaMaster, DomainNamingMaster"),
                Row(Step("DeleteADComputer", A("ComputerName", "WS1"), d), null, "@WS1|isDeleted|true", "@WS1|LastKnownParent|\"CN=Computers,DC=contoso,DC=com\""),
                Row(Step("DeleteADUser", A("DistinguishedName", "CN=Ann Lee, OU=Sales, DC=contoso, DC=com"), d), null,
                    "@Ann Lee|isDeleted|true", "@Sales Team|Member|[]"),
                Row(Step("DisableADUser", A("UserSamAccountName", "alee"), d), null, "@Ann Lee|Enabled|false"),
                Row(Step("EnableADUser", A("CommonName", "Bob Ray"), A("OrgUnit", "Sales"), d), null, "@Bob Ray|Enabled|true"),
                Row(Step("GetADAccountAuthorizationGroup", A("UserDN", Sales("Ann Lee")), d),
                    "GroupList: @{Name=Sales Team; SamAccountName=SalesTeam; GroupCategory=Security; GroupScope=Global; DistinguishedName=CN=Sales Team,OU=Sales,DC=contoso,DC=com}, "
                    + "@{Name=All Staff; SamAccountName=AllStaff; GroupCategory=Security; GroupScope=Universal; DistinguishedName=CN=All Staff,CN=Users,DC=contoso,DC=com}\n"),
                Row(Step("GetADAccountGroupMembership", A("UserDN", "alee"), d),
                    "GroupList: @{Name=Sales Team; SamAccountName=SalesTeam; GroupCategory=Security; GroupScope=Global; DistinguishedName=CN=Sales Team,OU=Sales,DC=contoso,DC=com}, "
                    + "@{Name=Newsletter; SamAccountName=Newsletter; GroupCategory=Distribution; GroupScope=Universal; DistinguishedName=CN=Newsletter,CN=Users,DC=contoso,DC=com}\n"),
                Row(Step("GetADForestInformation"), "ForestMode: Windows2016Forest\nRootDomain: contoso.com\nSchema: CN=Schema,CN=Configuration,DC=contoso,DC=com\n"
                    + "SchemaRoleOwner: dc1.contoso.com\nNamingRoleOwner: dc1.contoso.com"),
                Row(Step("GetADGroup", A("CommonName", "Sales Team"), d),
                    "GroupData: @{Name=Sales Team; DistinguishedName=CN=Sales Team,OU=Sales,DC=contoso,DC=com; SamAccountName=SalesTeam; GroupScope=Global; GroupCategory=Security; SID=S-1-5-21-1-2-3-1103; Members=1}\n"),
                Row(Step("GetADGroupMembers", d, A("GroupName", "AllStaff")),
                    "Members: @{Name=Sales Team; SamAccountName=SalesTeam; ObjectClass=group; DistinguishedName=CN=Sales Team,OU=Sales,DC=contoso,DC=com}\n"),
                Row(Step("GetADSite", A("Site", "Branch"), A("Computer", "localhost")), "Get AD Site = Success"),
                Row(Step("GetADSites", A("Computer", "dc2.contoso.com")), "VolumeList: @{Name=HQ; Description=Head office; DistinguishedName=CN=HQ,CN=Sites,CN=Configuration,DC=contoso,DC=com}, "
                    + "@{Name=Branch; Description=; DistinguishedName=CN=Branch,CN=Sites,CN=Configuration,DC=contoso,DC=com}\n"),
                Row(Step("GetADUserAccountInformation", A("CommonName", "Ann Lee"), d),
                    "LogonCount: 7\nDistinguishedName: CN=Ann Lee,OU=Sales,DC=contoso,DC=com\nSAMAccountName: alee\nCN: Ann Lee\nADSPath: LDAP://contoso.com/CN=Ann Lee,OU=Sales,DC=contoso,DC=com\n"
                    + "ObjectCategory: CN=Person,CN=Schema,CN=Configuration,DC=contoso,DC=com\nUserAccountControl: 512\nObjectSID: S-1-5-21-1-2-3-1101"),
                Row(Step("GetDomainInformation"), "HostName: dc1.contoso.com\nDomainName: contoso.com\nForestName: contoso.com\nDomainMode: Windows2016Domain\n"
                    + "DomainPDCRoleOwner: dc1.contoso.com\nDomainRIDRoleOwner: dc1.contoso.com\nDomainInfrastructureRoleOwner: dc2.contoso.com"),
                Row(Step("GetSitesInformation"), "ForestSitesArray: @{Name=HQ; Description=Head office; DistinguishedName=CN=HQ,CN=Sites,CN=Configuration,DC=contoso,DC=com}, @{Name=Branch;"
                    + "\nForestSitesArrayRowCount: 2"),
                Row(Step("HighestCommittedUSN", A("NamingContext", "DC=contoso,DC=com")),
                    "USNResults: @{Server=dc1.contoso.com; HighestCommittedUSN=41200}, @{Server=dc2.contoso.com; HighestCommittedUSN=39950}\n"),
                Row(Step("InboundQueue", A("DSAList", "DC2"), " DSAType=\"DC\""), "QueueResults: @{Server=dc2.contoso.com; Partner=DC1; Partition=DC=contoso,DC=com; OperationType=Sync;"),
                Row(join, null, "computer/membership.json|{\"Domain\":\"contoso.com\"}", "@CN=" + machine + ",OU=Sales,DC=contoso,DC=com|Enabled|true"),
                Row(join + Step("UnjoinDomain", A("Computer", "localhost"), A("ComputerUser", "Administrator@contoso.com"), " ComputerPassword=\"[Pw]\""), null,
                    "computer/membership.json|{\"Workgroup\":\"WORKGROUP\"}", "@" + machine + "|Enabled|false"),
                Row(Step("ListADServers", d), "ServerList: @{Name=APP1; DNSHostName=app1.contoso.com; OperatingSystem=Windows Server 2012 R2 Standard; DistinguishedName=CN=APP1,CN=Computers,DC=contoso,DC=com}, "
                    + "@{Name=DC1; DNSHostName=dc1.contoso.com; OperatingSystem=Windows Server 2019 Datacenter; DistinguishedName=CN=DC1,OU=Domain Controllers,DC=contoso,DC=com}\n"),
                Row(Step("ListDomainControllers", d), "ServerList: @{Name=DC1; DistinguishedName=CN=DC1,OU=Domain Controllers,DC=contoso,DC=com; FQDN=dc1.contoso.com}, "
                    + "@{Name=DC2; DistinguishedName=CN=DC2,OU=Domain Controllers,DC=contoso,DC=com; FQDN=dc2.contoso.com}\n"),
                Row(Step("ListGlobalCatalogServersInformation"), "ForestGCArray: @{Name=DC1; HostName=dc1.contoso.com; Site=HQ; IPv4Address=10.0.0.1}\nForestGCArrayRowCount: 1"),
                Row(Step("ListServersInDomainByOS", d, " UseWin2k=\"False\" UseWin2k3=\"False\" UseWin2k8=\"False\" UseWin2k12=\"True\""),
                    "ServerList: @{Name=APP1; DNSHostName=app1.contoso.com; OperatingSystem=Windows Server 2012 R2 Standard; DistinguishedName=CN=APP1,CN=Computers,DC=contoso,DC=com}\n"),
                Row(Step("NewADGroup", A("GroupName", "Auditors"), d, A("OrgUnit", "Sales")), null, "@" + Sales("Auditors") + "|GroupScope|\"Global\"", "@Auditors|SamAccountName|\"Auditors\""),
                Row(Step("RemoveADGroup", A("CommonName", "Newsletter"), d), null, "@Newsletter|isDeleted|true"),
                Row(Step("RemoveADGroupMember", A("UserDN", Sales("Ann Lee")), A("GroupDN", Sales("Sales Team")), d), null, "@Sales Team|Member|[]"),
                Row(Step("Replicate", A("DSAList", "DC2"), A("SrcDC", "DC1"), " DSAType=\"DC\""),
                    "ReplicationResults: @{Destination=dc2.contoso.com; Source=dc1.contoso.com; Partition=DC=contoso,DC=com; Result=Success}\n",
                    "activedirectory.json|\"ReplicationQueue\":[]", "activedirectory.json|!8453"),
                Row(Step("Replicate", A("DSAList", "DC2"), A("SrcDC", "DC1"), " DSAType=\"[DcType]\""),
                    "ReplicationResults: @{Destination=dc2.contoso.com; Source=dc1.contoso.com; Partition=DC=contoso,DC=com; Result=Success}\n"),
                Row(Step("ReplicationPartners", " DSAType=\"All\" ErrorsOnly=\"True\""),
                    "RepPartners: @{Server=dc2.contoso.com; Partner=DC1; Partition=DC=contoso,DC=com; LastSuccess=4/30/2024 8:00:00\n; LastResult=8453; Failures=3}\n"),
                Row(Step("ReplicationSummary", allDcs, " Replicates=\"BOTH\""), "@{Server=DC1; Role=Source; Fails=1; Total=1;\n@{Server=DC1; Role=Destination; Fails=0; Total=1;\n"
                    + "@{Server=DC2; Role=Source; Fails=0; Total=1;\n@{Server=DC2; Role=Destination; Fails=1; Total=1;"),
                Row(Step("RequireADUserPasswordChange", A("UserName", "alee"), d), null, "@Ann Lee|pwdLastSet|0"),
                Row(Step("SearchADAccount", d, " AccountDisabled=\"True\" AccountType=\"User\""),
                    "AccountList: @{Name=Bob Ray; SamAccountName=bray; ObjectClass=user; Enabled=False; LockedOut=False; AccountExpirationDate=1/1/2020 12:00:00\n; DistinguishedName=CN=Bob Ray,OU=Sales,DC=contoso,DC=com}\n"),
                Row(Step("DeleteADUser", A("UserSamAccountName", "bray"), d) + Step("SearchDeletedADObjects", d, " AccountType=\"User\""),
                    "DeletedObjects: @{Name=Bob Ray; ObjectClass=user; LastKnownParent=OU=Sales,DC=contoso,DC=com; Deleted="),
                Row(Step("SetADAccountPassword", d, A("UserDN", Sales("Ann Lee")), " Password=\"[Pw]\" Password_DisplayArg=\"[Pw]\""), null,
                    "@Ann Lee|PasswordHash|\"" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(AdminPassword))) + "\""),
                Row(Step("Synchronize", A("DC", "DC2"), A("NamingContext", "DC=contoso,DC=com"), " AllNCs=\"False\" AbortSync=\"True\" SyncServers=\"All\""),
                    "SyncResults: @{Server=dc2.contoso.com; Partner=dc1.contoso.com; Partition=DC=contoso,DC=com; Result=Success}\n", "activedirectory.json|!8453"),
                Row(Step("TimeDifferential"), "@{Server=dc1.contoso.com; Time=\n; Offset=0}, @{Server=dc2.contoso.com; Time=\n; Offset=300}\n"),
                Row(Step("TrustList"), "ListTrusts: @{Name=fabrikam.com; Source=DC=contoso,DC=com; Target=fabrikam.com; Type=Uplevel; Direction=Bidirectional}\n"),
                Row(Step("UnlockADUserAccount", A("UserName", "CN=Ann Lee,OU=Sales,DC=contoso,DC=com"), d), null, "@Ann Lee|LockedOut|false"),
                Row(Step("ConnectionObjects", A("Computer", "DC2")), "; From=DC1; To=DC2; AutoGenerated=True; Enabled=True}\n"),
            };
        }

        /// <summary>
        /// The results cache keys each trust of TrustList's task apart: two trusts of one domain
        /// share their Source.
        /// </summary>
        [Fact]
        public void TrustListGivesTheResultsCacheOneKeyPerTrust()
        {
            string folder = Seed(), state = Path.Combine(folder, "activedirectory.json");
            File.WriteAllText(state, File.ReadAllText(state).Replace("\"Trusts\":[", "\"Trusts\":[{\"Target\":\"northwind.com\",\"Direction\":\"Outbound\",\"TrustType\":\"Uplevel\"},"));
            RunStep(folder, Step("TrustList"), "Target=northwind.com", new string[0]);

            var handler = new ResultsCache.TrustList();
            var task = XElement.Parse(global::PolicyExecutor.InteractiveProxy.PolicyResultsHandler.ToXml("Test")).XPathSelectElement("task[@name=\"TrustList\"]");
            Assert.Equal(2, task.XPathSelectElements(handler.XPathExpression).Select(handler.KeySelector).Distinct().Count());
        }

        [Theory]
        [MemberData(nameof(DirectorySteps))]
        public void DirectoryStep(string steps, string expected, string[] checks)
        {
            RunStep(Seed(), steps, expected, checks);
        }

        [Fact]
        public void DisablingAUserThatDoesNotExistFails()
        {
            var (exit, output) = PolicyRunner.Run(PolicyRunner.Write(Seed(), "", Step("DisableADUser", A("UserSamAccountName", "nobody"), A("Domain", "contoso.com"))));

            Assert.Equal(1, exit);
            Assert.Contains("Disable AD User = Failed", output);
            Assert.Contains("Cannot find an object with identity: 'nobody' under: 'DC=contoso,DC=com'.", output);
        }

        public static IEnumerable<object[]> DnsAndPolicySteps()
        {
            string zone = "dnsserver/zones/contoso.com.json";
            return new[]
            {
                Row(Step("ARecordCreate", A("Zone", "contoso.com"), A("Name", "ftp.contoso.com"), A("IPAddress", "10.0.0.7")), null,
                    zone + "|{\"HostName\":\"ftp\",\"RecordType\":\"A\",\"IPv4Address\":\"10.0.0.7\""),
                Row(Step("ARecordDelete", A("DomainName", "www.contoso.com"), A("IPAddress", "10.0.0.5")), null, zone + "|!\"www\""),
                Row(Step("MXRecordCreate", A("Container", "contoso.com"), A("Owner", "contoso.com"), A("Preference", "20"), A("MailExchanger", "mail2.contoso.com"),
                    A("DNSServer", "localhost")), null, zone + "|{\"HostName\":\"@\",\"RecordType\":\"MX\",\"MailExchange\":\"mail2.contoso.com.\",\"Preference\":20"),
                Row(Step("MXRecordDelete", A("Domain", "contoso.com"), A("MailExchanger", "mail.contoso.com")), null, zone + "|!MX"),
                Row(Step("SetDNSScavenging", " EnableScavenging=\"True\" StartScavenging=\"True\"", A("ScavengingInterval", "3"), A("DefaultNoRefreshInterval", "2"),
                    A("DefaultRefreshInterval", "5")), null,
                    "dnsserver/server.json|{\"ScavengingState\":true,\"ScavengingInterval\":\"3.00:00:00\",\"RefreshInterval\":\"5.00:00:00\",\"NoRefreshInterval\":\"2.00:00:00\"}",
                    zone + "|\"Aging\":true"),
                Row(Step("ZonesList", A("Computer", "localhost")), "DNSZones: @{ZoneName=0.0.10.in-addr.arpa; ZoneType=Primary; IsDsIntegrated=False; IsReverseLookupZone=True; Aging=False}, "
                    + "@{ZoneName=contoso.com; ZoneType=Primary; IsDsIntegrated=True; IsReverseLookupZone=False; Aging=False}\n"),
                Row(Step("ClearDNSCache"), "Clear DNS Cache = Success"),
                Row(Step("FlushDNS", A("Computer", "localhost")), "Flush DNS = Success"),
                Row(Step("DNSServerIPs", A("Computer", "")), "DNSServerIPlist: " + string.Join(", ", Nameservers()) + "\n"),
                Row(Step("GetDomainFQDN", A("ComputerName", "localhost")), "DomainFQDN: " + System.Net.Dns.GetHostEntry("localhost").HostName + "\n"),
                Row(Step("BackupGPO", A("Computer", "localhost"), A("Path", "%F%/backups"), A("Domain", "contoso.com"), A("Server", "dc1.contoso.com"), A("Comment", "weekly")), null,
                    "backups/*/bkupInfo.xml|<GPODisplayName>Default Domain Policy</GPODisplayName>", "backups/*/bkupInfo.xml|<Comment>weekly</Comment>",
                    "backups/*/gpo.json|\"MinimumPasswordLength\":7"),
                Row(Step("GPOReport", A("Computer", "localhost"), A("Path", "%F%/report.xml"), A("Domain", "contoso.com"), A("GPOName", "Kiosk"), " Type=\"Xml\""), null,
                    "report.xml|<Name>Kiosk</Name>", "report.xml|<Setting Name=\"ScreenSaverTimeout\" Value=\"600\" />", "report.xml|!Default Domain Policy"),
                Row(Step("RestoreGPO", A("Computer", "localhost"), A("Path", "%F%/backups"), A("Domain", "contoso.com"), A("Server", "dc1.contoso.com"), " All=\"False\""), null,
                    "grouppolicy/contoso.com/" + KioskId + ".json|\"Settings\":{\"ScreenSaverTimeout\":300}"),
            };
        }

        [Theory]
        [MemberData(nameof(DnsAndPolicySteps))]
        public void DnsAndPolicyStep(string steps, string expected, string[] checks)
        {
            RunStep(Seed(), steps, expected, checks);
        }

        /// <summary>This machine's DNS servers, from /etc/resolv.conf.</summary>
        private static string[] Nameservers() => File.ReadAllLines("/etc/resolv.conf").Select(l => l.Trim().Split(' ', '\t'))
            .Where(f => f.Length > 1 && f[0] == "nameserver").Select(f => f[f.Length - 1]).ToArray();

        /// <summary>
        /// SetDNSServer on Linux rewrites the nameserver lines of /etc/resolv.conf: it is given
        /// this machine's own servers, so name resolution stays as it was; the file is put back.
        /// </summary>
        [Fact]
        public void SetDNSServerWritesTheResolverServers()
        {
            string before = File.ReadAllText("/etc/resolv.conf");
            try
            {
                RunStep(Seed(), Step("SetDNSServer", A("IPaddr", "127.0.0.1"), A("DNSServers", string.Join(", ", Nameservers()))), null, new string[0]);
                Assert.Equal(before.Split('\n').Where(l => l.StartsWith("nameserver")), File.ReadAllText("/etc/resolv.conf").Split('\n').Where(l => l.StartsWith("nameserver")));
            }
            finally
            {
                File.WriteAllText("/etc/resolv.conf", before);
            }
        }
    }
}
