using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Xunit;

namespace PolicyExecutionEngine.Tests
{
    /// <summary>
    /// The local users and groups, printer and firewall activities, run against the stand-in
    /// modules (stubs/modules: Microsoft.PowerShell.LocalAccounts, reg, PrintManagement, printui,
    /// NetSecurity, netsh), whose state each test seeds in its own folder (PEE_STANDIN_STATE).
    /// In a step or check, %F% stands for that folder and %M% for this computer's name.
    /// </summary>
    public class AccountsPrintersFirewallTests
    {
        /// <summary>
        /// Declares the variable Pwd, whose default is a Password holding "secret"; steps read it
        /// as [Pwd]. AMistakeIsAFailedStepWithItsReason passes an empty string instead, so no Pwd
        /// is declared there.
        /// </summary>
        private const string Password = "<Variable x:TypeArguments=\"p:Password\" Name=\"Pwd\"><Variable.Default><Literal x:TypeArguments=\"p:Password\"><p:Password PasswordValue=\"secret\" /></Literal></Variable.Default></Variable>";

        /// <summary>
        /// Uppercase hex of SHA-256 over the UTF-8 bytes of "secret", 64 characters; it replaces
        /// %HASH% in the account checks.
        /// </summary>
        private static readonly string SecretHash = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes("secret")));

        /// <summary>
        /// Each C# "\\\\" is two backslashes, which the JSON file decodes to one, so the registry
        /// key reads SOFTWARE\Microsoft\...\ProfileList\ followed by a SID.
        /// </summary>
        private const string ProfileList = "SOFTWARE\\\\Microsoft\\\\Windows NT\\\\CurrentVersion\\\\ProfileList\\\\";

        /// <summary>
        /// The SID is the seeded machine SID plus rid, so 1001 gives S-1-5-21-1-2-3-1001. Hash and
        /// last-set start empty, so a %HASH% check only matches after a step writes a hash.
        /// </summary>
        private static string User(int rid, string name, string fullName, string description, bool enabled) =>
            $"{{\"Name\":\"{name}\",\"FullName\":\"{fullName}\",\"Description\":\"{description}\",\"Enabled\":{(enabled ? "true" : "false")},\"Sid\":\"S-1-5-21-1-2-3-{rid}\",\"PasswordHash\":\"\",\"PasswordLastSet\":\"\"}}";

        /// <summary>
        /// A ProfileList subkey named by the SID, whose ProfileImagePath is the profile folder;
        /// RemoveLocalProfiles is checked against both this key and the folder.
        /// </summary>
        private static string Profile(string sid, string path) => $"\"{ProfileList}{sid}\":{{\"ProfileImagePath\":{{\"Type\":\"REG_EXPAND_SZ\",\"Data\":\"{path}\"}}}}";

        /// <summary>alice (in Users) and carol (disabled, in Users); profiles of the system, alice and carol.</summary>
        private static string SeedAccounts() => PolicyRunner.Seed(
            ("localaccounts.json", "{\"MachineSid\":\"S-1-5-21-1-2-3\",\"NextRid\":1003,\"Users\":[" + User(1001, "alice", "Alice Archer", "Tester", true) + ","
                + User(1002, "carol", "", "", false) + "],\"Groups\":[{\"Name\":\"Administrators\",\"Description\":\"Full control\",\"Sid\":\"S-1-5-32-544\",\"Members\":[]},"
                + "{\"Name\":\"Users\",\"Description\":\"Ordinary users\",\"Sid\":\"S-1-5-32-545\",\"Members\":[\"S-1-5-21-1-2-3-1001\",\"S-1-5-21-1-2-3-1002\"]}]}"),
            ("registry/HKEY_LOCAL_MACHINE.json", "{" + Profile("S-1-5-18", "%systemroot%\\\\system32\\\\config\\\\systemprofile") + ","
                + Profile("S-1-5-21-1-2-3-1001", "%F%/Users/alice") + "," + Profile("S-1-5-21-1-2-3-1002", "%F%/Users/carol") + "}"),
            ("Users/alice/NTUSER.DAT", "alice"), ("Users/carol/NTUSER.DAT", "carol"));

        /// <summary>
        /// Per-job pages and bytes. HP1's jobs (2 pages, 2048 bytes; 3 pages, 4096 bytes) add up to
        /// the expected "2 jobs, 5 pages, 6144 bytes".
        /// </summary>
        private static string Job(int id, int pages, int size) =>
            $"{{\"Id\":{id},\"DocumentName\":\"doc{id}.docx\",\"UserName\":\"alice\",\"JobStatus\":\"Normal\",\"Size\":{size},\"TotalPages\":{pages},\"SubmittedTime\":\"2024-01-01T10:00:00\"}}";

        /// <summary>
        /// ShareName is the printer's name only when shared, otherwise empty. The checks are
        /// substring matches on the compacted JSON, so this field order is what PrintTestPage's
        /// check quotes.
        /// </summary>
        private static string Printer(string name, string driver, bool shared, string jobs) =>
            $"{{\"Name\":\"{name}\",\"Type\":\"Local\",\"DriverName\":\"{driver}\",\"PortName\":\"USB001\",\"Shared\":{(shared ? "true" : "false")},\"ShareName\":\"{(shared ? name : "")}\",\"PrinterStatus\":\"Normal\",\"Jobs\":[{jobs}]}}";

        private static string Drivers(params string[] names) => "[" + string.Join(",", Array.ConvertAll(names, n => $"{{\"Name\":\"{n}\",\"PrinterEnvironment\":\"Windows x64\"}}")) + "]";

        /// <summary>This computer: HP1 with two jobs and Laser; the print server PRINTSRV shares Xerox.</summary>
        private static string SeedPrinters() => PolicyRunner.Seed(
            ("printing/localhost.json", "{\"DefaultPrinter\":\"HP1\",\"Printers\":[" + Printer("HP1", "HP Universal", false, Job(1, 2, 2048) + "," + Job(2, 3, 4096)) + ","
                + Printer("Laser", "Generic Laser", false, "") + "],\"Drivers\":" + Drivers("HP Universal", "Generic Laser", "Generic Text") + "}"),
            ("printing/PRINTSRV.json", "{\"Printers\":[" + Printer("Xerox", "Xerox Global", true, "") + "],\"Drivers\":" + Drivers("Xerox Global", "HP Universal") + "}"));

        /// <summary>
        /// Enabled and the actions are strings ("True", "Block"), not JSON booleans, and the checks
        /// match them with their quotes.
        /// </summary>
        private static string FirewallProfile(string enabled, string inbound) =>
            $"{{\"Enabled\":\"{enabled}\",\"DefaultInboundAction\":\"{inbound}\",\"DefaultOutboundAction\":\"NotConfigured\"}}";

        /// <summary>The private profile off; an added rule Web (TCP 8080 in) and one of Windows' own rule groups.</summary>
        private static string SeedFirewall() => PolicyRunner.Seed(("firewall.json", "{\"Profiles\":{\"Domain\":" + FirewallProfile("True", "Block") + ",\"Private\":" + FirewallProfile("False", "NotConfigured")
            + ",\"Public\":" + FirewallProfile("True", "NotConfigured") + "},\"Rules\":["
            + "{\"Name\":\"{6d3c0b1a-0000-4000-8000-000000000001}\",\"DisplayName\":\"Web\",\"Direction\":\"Inbound\",\"Action\":\"Allow\",\"Enabled\":\"True\",\"Profile\":\"Any\",\"Group\":\"\",\"Protocol\":\"TCP\",\"LocalPort\":[\"8080\"]},"
            + "{\"Name\":\"CoreNet-DNS-Out-UDP\",\"DisplayName\":\"Core Networking - DNS (UDP-Out)\",\"Direction\":\"Outbound\",\"Action\":\"Allow\",\"Enabled\":\"True\",\"Profile\":\"Any\",\"Group\":\"@FirewallAPI.dll,-25000\",\"Protocol\":\"UDP\",\"LocalPort\":[\"Any\"]}]}"));

        /// <summary>
        /// Runs the step in a policy of its own; checks that it succeeded, that the output holds
        /// expected, and each "file|text" check: the state file holds text (JSON compacted first),
        /// does not hold it when text starts with "!", or is gone when text is empty.
        /// </summary>
        private static void RunStep(string folder, string step, string expected, string[] checks)
        {
            // %F% is replaced only in the step here; callers replace it in the checks, and %M% in
            // the step. Every policy written here declares Pwd.
            var (exit, output) = PolicyRunner.Run(PolicyRunner.Write(folder, Password, step.Replace("%F%", folder)));

            // The whole output is the failure message, so a failed run shows its log.
            Assert.True(exit == 0, output);
            if (expected != null)
                Assert.Contains(expected.Replace("%M%", Environment.MachineName), output.Replace("\r", ""));
            foreach (string check in checks)
                PolicyRunner.CheckStateFile(folder, check.Replace("%F%", folder));
        }

        /// <summary>
        /// NextRid is 1003, so bob is expected to get S-1-5-21-1-2-3-1003. After DeleteLocalUser,
        /// alice's SID must also be gone from Users, leaving only 1002. Administrators starts with
        /// no members, so adding alice leaves exactly [1001].
        /// </summary>
        [Theory]
        [InlineData("<p:AddUserToLocalGroup TypeName=\"AddUserToLocalGroup\" Computer=\"localhost\" Computer_DisplayArg=\"localhost\" UserName=\"alice\" UserName_DisplayArg=\"alice\" GroupName=\"Administrators\" GroupName_DisplayArg=\"Administrators\" />",
            null, "localaccounts.json|\"Sid\":\"S-1-5-32-544\",\"Members\":[\"S-1-5-21-1-2-3-1001\"]")]
        [InlineData("<p:RemoveUserFromLocalGroup TypeName=\"RemoveUserFromLocalGroup\" Computer=\".\" Computer_DisplayArg=\".\" UserName=\"alice\" UserName_DisplayArg=\"alice\" GroupName=\"Users\" GroupName_DisplayArg=\"Users\" Domain=\"%M%\" />",
            null, "localaccounts.json|\"Sid\":\"S-1-5-32-545\",\"Members\":[\"S-1-5-21-1-2-3-1002\"]")]
        [InlineData("<p:CreateLocalUser TypeName=\"CreateLocalUser\" Computer=\".\" Computer_DisplayArg=\".\" UserName=\"bob\" UserName_DisplayArg=\"bob\" Password=\"[Pwd]\" Password_DisplayArg=\"[Pwd]\" Description=\"Builder\" Description_DisplayArg=\"Builder\" />",
            null, "localaccounts.json|{\"Name\":\"bob\",\"FullName\":\"\",\"Description\":\"Builder\",\"Enabled\":true,\"Sid\":\"S-1-5-21-1-2-3-1003\",\"PasswordHash\":\"%HASH%\"")]
        [InlineData("<p:DeleteLocalUser TypeName=\"DeleteLocalUser\" Computer=\"localhost\" Computer_DisplayArg=\"localhost\" UserName=\"alice\" UserName_DisplayArg=\"alice\" />",
            null, "localaccounts.json|!\"alice\"", "localaccounts.json|\"Members\":[\"S-1-5-21-1-2-3-1002\"]")]
        [InlineData("<p:DisableLocalUser TypeName=\"DisableLocalUser\" UserName=\"alice\" UserName_DisplayArg=\"alice\" />",
            null, "localaccounts.json|\"Description\":\"Tester\",\"Enabled\":false")]
        [InlineData("<p:EnableLocalUser TypeName=\"EnableLocalUser\" UserName=\"carol\" UserName_DisplayArg=\"carol\" />",
            null, "localaccounts.json|{\"Name\":\"carol\",\"FullName\":\"\",\"Description\":\"\",\"Enabled\":true")]
        [InlineData("<p:RenameLocalUserAccount TypeName=\"RenameLocalUserAccount\" UserName=\"alice\" UserName_DisplayArg=\"alice\" NewUserName=\"alicia\" NewUserName_DisplayArg=\"alicia\" FullName=\"Alicia Archer\" />",
            null, "localaccounts.json|{\"Name\":\"alicia\",\"FullName\":\"Alicia Archer\",\"Description\":\"Tester\"")]
        [InlineData("<p:SetLocalUserPassword TypeName=\"SetLocalUserPassword\" Computer=\"localhost\" Computer_DisplayArg=\"localhost\" UserName=\"carol\" UserName_DisplayArg=\"carol\" Password=\"[Pwd]\" Password_DisplayArg=\"[Pwd]\" />",
            null, "localaccounts.json|\"Sid\":\"S-1-5-21-1-2-3-1002\",\"PasswordHash\":\"%HASH%\"")]
        [InlineData("<p:GetLocalUsers TypeName=\"GetLocalUsers\" Computer=\"localhost\" Computer_DisplayArg=\"localhost\" />", "Users: alice, carol\n")]
        [InlineData("<p:GetLocalGroups TypeName=\"GetLocalGroups\" />", "LocalGroups: Administrators, Users\n")]
        [InlineData("<p:GetLocalUsersInGroup TypeName=\"GetLocalUsersInGroup\" Computer=\".\" Group=\"Users\" Group_DisplayArg=\"Users\" />", "Users: %M%\\alice, %M%\\carol\n")]
        [InlineData("<p:ListLocalProfiles TypeName=\"ListLocalProfiles\" />", "ProfileList: systemprofile, alice, carol\n")]
        [InlineData("<p:RemoveLocalProfiles TypeName=\"RemoveLocalProfiles\" ProfileName=\"carol\" ProfileName_DisplayArg=\"carol\" />",
            null, "Users/carol/NTUSER.DAT|", "Users/alice/NTUSER.DAT|alice", "registry/HKEY_LOCAL_MACHINE.json|!S-1-5-21-1-2-3-1002", "registry/HKEY_LOCAL_MACHINE.json|%F%/Users/alice")]
        public void AccountStep(string step, string expected, params string[] checks)
        {
            // %M% is replaced in the step here because RunStep replaces it only in the expected
            // output.
            RunStep(SeedAccounts(), step.Replace("%M%", Environment.MachineName), expected, Array.ConvertAll(checks, c => c.Replace("%HASH%", SecretHash)));
        }

        /// <summary>
        /// AddPrinterDriver copies the drivers of printsrv. The check ends the array with Generic
        /// Text then Xerox Global, so HP Universal, already present, must not be added twice.
        /// MapPrinter's connection takes Xerox Global from the server's record. Laser starts with
        /// no jobs, so its test page gets Id 1.
        /// </summary>
        [Theory]
        [InlineData("<p:AddPrinterDriver TypeName=\"AddPrinterDriver\" PrinterServer=\"printsrv\" PrinterServer_DisplayArg=\"printsrv\" RunAsType=\"Designer\" />",
            null, "printing/localhost.json|{\"Name\":\"Generic Text\",\"PrinterEnvironment\":\"Windows x64\"},{\"Name\":\"Xerox Global\",\"PrinterEnvironment\":\"Windows x64\"}]")]
        [InlineData("<p:RemovePrinterDriver TypeName=\"RemovePrinterDriver\" PrinterDriverName=\"Generic Text\" PrinterDriverName_DisplayArg=\"Generic Text\" />",
            null, "printing/localhost.json|!Generic Text", "printing/localhost.json|Generic Laser")]
        [InlineData("<p:CancelPrintJobs TypeName=\"CancelPrintJobs\" PrinterName=\"HP1\" PrinterName_DisplayArg=\"HP1\" />", null, "printing/localhost.json|!doc")]
        [InlineData("<p:DeletePrintJobs TypeName=\"DeletePrintJobs\" PrinterName=\"HP1\" PrinterName_DisplayArg=\"HP1\" />", null, "printing/localhost.json|!doc")]
        [InlineData("<p:GetPrintQueueStatistics TypeName=\"GetPrintQueueStatistics\" />", "PrintQueueData: HP1: 2 jobs, 5 pages, 6144 bytes, Laser: 0 jobs, 0 pages, 0 bytes\n")]
        [InlineData("<p:ListSystemPrinters TypeName=\"ListSystemPrinters\" />", "AvailablePrinterList: HP1, Laser\n")]
        [InlineData("<p:MapPrinter TypeName=\"MapPrinter\" Printer=\"\\\\PRINTSRV\\Xerox\" Printer_DisplayArg=\"\\\\PRINTSRV\\Xerox\" />",
            null, "printing/localhost.json|{\"Name\":\"\\\\\\\\PRINTSRV\\\\Xerox\",\"Type\":\"Connection\",\"DriverName\":\"Xerox Global\"")]
        [InlineData("<p:PrintTestPage TypeName=\"PrintTestPage\" PrinterName=\"Laser\" PrinterName_DisplayArg=\"Laser\" />",
            null, "printing/localhost.json|\"Name\":\"Laser\",\"Type\":\"Local\",\"DriverName\":\"Generic Laser\",\"PortName\":\"USB001\",\"Shared\":false,\"ShareName\":\"\",\"PrinterStatus\":\"Normal\",\"Jobs\":[{\"Id\":1,\"DocumentName\":\"Test Page\"")]
        [InlineData("<p:SetDefaultPrinter TypeName=\"SetDefaultPrinter\" PrinterName=\"Laser\" PrinterName_DisplayArg=\"Laser\" />", null, "printing/localhost.json|{\"DefaultPrinter\":\"Laser\"")]
        public void PrinterStep(string step, string expected, params string[] checks)
        {
            RunStep(SeedPrinters(), step, expected, checks);
        }

        /// <summary>
        /// Checks on "Web" keep the quotes, so "Secure Web" or "Core Networking - DNS" would not
        /// match them. Core Networking, a Windows group rule, must survive DeleteInboundPort,
        /// DeletePort (given lowercase "tcp") and ResetFirewallDefaults. The reset also takes
        /// Domain's inbound action from Block to NotConfigured.
        /// </summary>
        [Theory]
        [InlineData("<p:AddInboundPort TypeName=\"AddInboundPort\" Port=\"8443\" Port_DisplayArg=\"8443\" PortName=\"Secure Web\" PortName_DisplayArg=\"Secure Web\" Protocol=\"TCP\" />",
            "firewall.json|\"DisplayName\":\"Secure Web\",\"Direction\":\"Inbound\",\"Action\":\"Allow\",\"Enabled\":\"True\",\"Profile\":\"Any\",\"Group\":\"\",\"Protocol\":\"TCP\",\"LocalPort\":[\"8443\"]")]
        [InlineData("<p:DeleteInboundPort TypeName=\"DeleteInboundPort\" Port=\"8080\" Port_DisplayArg=\"8080\" PortName=\"Web\" PortName_DisplayArg=\"Web\" Protocol=\"TCP\" />",
            "firewall.json|!\"Web\"", "firewall.json|Core Networking")]
        [InlineData("<p:DeletePort TypeName=\"DeletePort\" Port=\"8080\" Port_DisplayArg=\"8080\" PortName=\"Web\" PortName_DisplayArg=\"Web\" Protocol=\"tcp\" />",
            "firewall.json|!\"Web\"", "firewall.json|Core Networking")]
        [InlineData("<p:DisableWindowsFirewall TypeName=\"DisableWindowsFirewall\" />",
            "firewall.json|\"Domain\":{\"Enabled\":\"False\"", "firewall.json|\"Private\":{\"Enabled\":\"False\"", "firewall.json|\"Public\":{\"Enabled\":\"False\"")]
        [InlineData("<p:EnableWindowsFirewall TypeName=\"EnableWindowsFirewall\" />",
            "firewall.json|\"Domain\":{\"Enabled\":\"True\"", "firewall.json|\"Private\":{\"Enabled\":\"True\"", "firewall.json|\"Public\":{\"Enabled\":\"True\"")]
        [InlineData("<p:ResetFirewallDefaults TypeName=\"ResetFirewallDefaults\" />",
            "firewall.json|\"Domain\":{\"Enabled\":\"True\",\"DefaultInboundAction\":\"NotConfigured\"", "firewall.json|\"Private\":{\"Enabled\":\"True\"", "firewall.json|!\"Web\"", "firewall.json|Core Networking")]
        public void FirewallStep(string step, params string[] checks)
        {
            // These steps print nothing checked; only the state file is examined.
            RunStep(SeedFirewall(), step, null, checks);
        }

        /// <summary>FirewallStatus reads each profile, also where the current profile (a Windows COM object) cannot be read.</summary>
        [Fact]
        public void FirewallStatusReadsTheProfilesAfterDisableWindowsFirewall()
        {
            // Both steps run in one policy, so FirewallStatus reads the profiles that
            // DisableWindowsFirewall has just turned off. Status lines after the first are
            // indented three spaces.
            RunStep(SeedFirewall(), "<p:DisableWindowsFirewall TypeName=\"DisableWindowsFirewall\" /><p:FirewallStatus TypeName=\"FirewallStatus\" />",
                "DomainStatus: Off\n   PrivateStatus: Off\n   PublicStatus: Off\n", new string[0]);
        }

        [Theory]
        [InlineData("accounts", "<p:DeleteLocalUser TypeName=\"DeleteLocalUser\" Computer=\".\" Computer_DisplayArg=\".\" UserName=\"nobody\" UserName_DisplayArg=\"nobody\" />",
            "Delete Local User", "User nobody was not found.")]
        [InlineData("printers", "<p:PrintTestPage TypeName=\"PrintTestPage\" PrinterName=\"NoSuch\" PrinterName_DisplayArg=\"NoSuch\" />",
            "Print Test Page", "The specified printer was not found.")]
        [InlineData("firewall", "<p:DeleteInboundPort TypeName=\"DeleteInboundPort\" Port=\"80\" Port_DisplayArg=\"80\" PortName=\"Nope\" PortName_DisplayArg=\"Nope\" Protocol=\"TCP\" />",
            "Delete Inbound Port", "No MSFT_NetFirewallRule objects found with property 'DisplayName' equal to 'Nope'.")]
        public void AMistakeIsAFailedStepWithItsReason(string family, string step, string displayName, string reason)
        {
            // Each family gets the seed whose state holds no such user, printer or rule.
            string folder = family == "accounts" ? SeedAccounts() : family == "printers" ? SeedPrinters() : SeedFirewall();

            // An empty string in place of the Pwd declaration; none of these steps reads it.
            var (exit, output) = PolicyRunner.Run(PolicyRunner.Write(folder, "", step));

            // A failed step ends the run with exit code 1, and the output names the step's display
            // name followed by "= Failed" and the module's own message.
            Assert.Equal(1, exit);
            Assert.Contains(displayName + " = Failed", output);
            Assert.Contains(reason, output);
        }
    }
}
