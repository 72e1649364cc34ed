using System;
using System.IO;
using System.Numerics;
using Xunit;

namespace PolicyExecutionEngine.Tests
{
    /// <summary>
    /// The Windows service, event log and registry activities, run against the stand-in modules
    /// (stubs/modules), whose state each test seeds in its own folder (PEE_STANDIN_STATE).
    /// In a step, %F% stands for that folder.
    /// </summary>
    public class ServicesTests
    {
        private const string Password = "<Variable x:TypeArguments=\"p:Password\" Name=\"Pwd\"><Variable.Default><Literal x:TypeArguments=\"p:Password\"><p:Password PasswordValue=\"secret\" /></Literal></Variable.Default></Variable>";

        private const string AuditRules = "<WindowsAuditRuleSet><Name>Disk</Name><Rule><LogFile>Application</LogFile><Source>App1</Source>"
            + "<IncludeEvents>100-300</IncludeEvents><ExcludeEvents>300</ExcludeEvents><Level>Information Error</Level><Description>Disk rule</Description></Rule></WindowsAuditRuleSet>";

        private static readonly string Rules = "<Variable x:TypeArguments=\"p:WindowsAuditTemplate\" Name=\"Rules\"><Variable.Default><Literal x:TypeArguments=\"p:WindowsAuditTemplate\">"
            + "<p:WindowsAuditTemplate WindowsAuditTemplateValue=\"" + System.Security.SecurityElement.Escape(AuditRules) + "\" /></Literal></Variable.Default></Variable>";

        private const string ProductKey = "NBCDF-GHJKM-PQRTV-WXY23-46789";

        private static string SeedServices() => PolicyRunner.Seed(
            ("services/RpcSs.json", "{\"Name\":\"RpcSs\",\"DisplayName\":\"Remote Procedure Call\",\"Status\":\"Running\",\"StartType\":\"Automatic\"}"),
            ("services/Spooler.json", "{\"Name\":\"Spooler\",\"DisplayName\":\"Print Spooler\",\"Status\":\"Running\",\"StartType\":\"Manual\",\"ServicesDependedOn\":[\"RpcSs\"]}"),
            ("services/Fax.json", "{\"Name\":\"Fax\",\"DisplayName\":\"Fax\",\"Status\":\"Stopped\",\"StartType\":\"Disabled\"}"));

        private static string SeedEventLogs() => PolicyRunner.Seed(("eventlogs/Application.json", "{\"Sources\":[{\"Name\":\"App1\"},{\"Name\":\"App2\"}],\"Entries\":["
            + Entry(1, "Information", 100, "App1", "started") + "," + Entry(2, "Error", 200, "App1", "disk failed") + ","
            + Entry(3, "Warning", 150, "App1", "disk low") + "," + Entry(4, "Error", 250, "App2", "other") + ","
            + Entry(5, "Error", 300, "App1", "excluded") + "," + Entry(6, "Error", 400, "App1", "not included") + "]}"));

        private static string Entry(int index, string type, int id, string source, string message) =>
            $"{{\"Index\":{index},\"EntryType\":\"{type}\",\"InstanceId\":{id},\"Source\":\"{source}\",\"Message\":\"{message}\",\"TimeGenerated\":\"2024-01-0{index}T10:00:00\"}}";

        /// <summary>
        /// The registry holds DigitalProductId for ProductKey (a key with an N, as since Windows 8:
        /// the N's place goes first and byte 66 gets the flag 8) and a Contoso tree; in.reg is a
        /// file to import.
        /// </summary>
        private static string SeedRegistry()
        {
            const string chars = "BCDFGHJKMPQRTVWXY2346789";
            BigInteger number = 0;
            foreach (char c in chars[ProductKey.Replace("-", "").IndexOf('N')] + ProductKey.Replace("-", "").Replace("N", ""))
                number = number * 24 + chars.IndexOf(c);
            byte[] id = new byte[164];
            number.ToByteArray(isUnsigned: true).CopyTo(id, 52);
            id[66] |= 8;
            return PolicyRunner.Seed(("registry/HKEY_LOCAL_MACHINE.json", "{\"SOFTWARE\\\\Microsoft\\\\Windows NT\\\\CurrentVersion\":{\"DigitalProductId\":{\"Type\":\"REG_BINARY\",\"Data\":\""
                    + Convert.ToHexString(id) + "\"}},\"SOFTWARE\\\\Contoso\\\\Widgets\\\\Blue\":{\"Size\":{\"Type\":\"REG_DWORD\",\"Data\":3}}}"),
                ("in.reg", "Windows Registry Editor Version 5.00\r\n\r\n[HKEY_CURRENT_USER\\Software\\Fabrikam]\r\n\"Path\"=\"C:\\\\Fabrikam\"\r\n\"Count\"=dword:0000000a\r\n"));
        }

        /// <summary>
        /// Runs the step in a policy of its own; checks that it succeeded, that the output holds
        /// expected, and each "file|text" check: the state file holds text (JSON compacted first),
        /// or is gone when text is empty.
        /// </summary>
        private static void RunStep(string folder, string variables, string step, string expected, string[] checks)
        {
            var (exit, output) = PolicyRunner.Run(PolicyRunner.Write(folder, variables, step.Replace("%F%", folder)));

            Assert.True(exit == 0, output);
            if (expected != null)
                Assert.Contains(expected, output);
            foreach (string check in checks)
                PolicyRunner.CheckStateFile(folder, check);
        }

        private static void RunMistake(string folder, string step, string displayName, string reason)
        {
            var (exit, output) = PolicyRunner.Run(PolicyRunner.Write(folder, "", step));

            Assert.Equal(1, exit);
            Assert.Contains(displayName + " = Failed", output);
            Assert.Contains(reason, output);
        }

        [Theory]
        [InlineData("<p:GetServices TypeName=\"GetServices\" Computer=\"localhost\" Computer_DisplayArg=\"localhost\" State=\"Stopped\" />", "Services: Fax (Stopped, Disabled)\n")]
        [InlineData("<p:GetServiceDependencies TypeName=\"GetServiceDependencies\" Service=\"rpcss\" Service_DisplayArg=\"rpcss\" />", "Dependencies: Spooler (Running)\n")]
        [InlineData("<p:GetServicesDependedOn TypeName=\"GetServicesDependedOn\" Service=\"Spooler\" Service_DisplayArg=\"Spooler\" />", "DependsOn: RpcSs (Running)\n")]
        [InlineData("<p:StartService TypeName=\"StartService\" Service=\"Fax\" Service_DisplayArg=\"Fax\" StartupType=\"Automatic\" Disabled=\"True\" />", null, "services/Fax.json|\"Status\":\"Running\",\"StartType\":\"Automatic\"")]
        [InlineData("<p:StopService TypeName=\"StopService\" Service=\"RpcSs\" Service_DisplayArg=\"RpcSs\" Force=\"True\" Disable=\"True\" />", null,
            "services/RpcSs.json|\"Status\":\"Stopped\",\"StartType\":\"Disabled\"", "services/Spooler.json|\"Status\":\"Stopped\"")]
        [InlineData("<p:RestartService TypeName=\"RestartService\" Service=\"RpcSs\" Service_DisplayArg=\"RpcSs\" Force=\"True\" />", null,
            "services/RpcSs.json|\"Status\":\"Running\"", "services/Spooler.json|\"Status\":\"Stopped\"")]
        [InlineData("<p:SetServiceStartupType TypeName=\"SetServiceStartupType\" Service=\"Spooler\" Service_DisplayArg=\"Spooler\" StartupType=\"Disabled\" />", null, "services/Spooler.json|\"Status\":\"Running\",\"StartType\":\"Disabled\"")]
        [InlineData("<p:SetServiceCredentials TypeName=\"SetServiceCredentials\" Service=\"Spooler\" Service_DisplayArg=\"Spooler\" AccountType=\"User Account\" User=\"CONTOSO\\svc\" User_DisplayArg=\"CONTOSO\\svc\" Password=\"[Pwd]\" Password_DisplayArg=\"[Pwd]\" />", null, "services/Spooler.json|\"UserName\":\"CONTOSO\\\\svc\"")]
        public void ServiceStep(string step, string expected, params string[] checks)
        {
            RunStep(SeedServices(), Password, step, expected, checks);
        }

        [Fact]
        public void StartingAServiceThatDoesNotExistFails()
        {
            RunMistake(SeedServices(), "<p:StartService TypeName=\"StartService\" Service=\"NoSuch\" Service_DisplayArg=\"NoSuch\" />",
                "Start Service", "Cannot find any service with service name 'NoSuch'.");
        }

        [Theory]
        [InlineData("<p:GetEvents TypeName=\"GetEvents\" Computer=\"localhost\" Computer_DisplayArg=\"localhost\" LogName=\"Application\" LogName_DisplayArg=\"Application\" StartDate=\"2024-01-01T12:00:00\" EndDate=\"2024-01-05T12:00:00\" Source=\"App1\" EventType=\"Error,Warning\" Count=\"\" Count_DisplayArg=\"All\" />",
            "Events: 5 Error App1 300: excluded, 3 Warning App1 150: disk low, 2 Error App1 200: disk failed\n")]
        [InlineData("<p:GetEventsById TypeName=\"GetEventsById\" Computer=\"localhost\" Computer_DisplayArg=\"localhost\" LogName=\"Application\" LogName_DisplayArg=\"Application\" EventId=\"100, 250\" EventId_DisplayArg=\"100, 250\" />",
            "Events: 4 Error App2 250: other, 1 Information App1 100: started\n")]
        [InlineData("<p:GetNEvents TypeName=\"GetNEvents\" Computer=\"localhost\" Computer_DisplayArg=\"localhost\" LogName=\"Application\" LogName_DisplayArg=\"Application\" Count=\"2\" Count_DisplayArg=\"2\" />",
            "Events: 6 Error App1 400: not included, 5 Error App1 300: excluded\n")]
        [InlineData("<p:SearchEvents TypeName=\"SearchEvents\" Computer=\"localhost\" Computer_DisplayArg=\"localhost\" LogName=\"Application\" LogName_DisplayArg=\"Application\" SearchFor=\"disk\" SearchFor_DisplayArg=\"disk\" MaxCount=\"1\" MaxCount_DisplayArg=\"1\" StartDate=\"2024-01-01T00:00:00\" EndDate=\"2030-01-01T00:00:00\" />",
            "Events: 3 Warning App1 150: disk low\n")]
        [InlineData("<p:Audit TypeName=\"Audit\" AuditRules=\"[Rules]\" />",
            "GVEvents: Error Disk rule - Event 200 from App1 in Application: disk failed, Information Disk rule - Event 100 from App1 in Application: started\n")]
        [InlineData("<p:CreateEventLog TypeName=\"CreateEventLog\" Computer=\"localhost\" Computer_DisplayArg=\"localhost\" LogName=\"Custom\" LogName_DisplayArg=\"Custom\" Source=\"Src1\" Source_DisplayArg=\"Src1\" MsgResFile=\"C:\\msg.dll\" />",
            null, "eventlogs/Custom.json|\"Sources\":[{\"Name\":\"Src1\",\"MessageResourceFile\":\"C:\\\\msg.dll\",\"CategoryResourceFile\":\"\"}],\"Entries\":[]")]
        [InlineData("<p:CreateEvent TypeName=\"CreateEvent\" Computer=\"localhost\" Computer_DisplayArg=\"localhost\" LogName=\"Custom\" LogName_DisplayArg=\"Custom\" Source=\"Src1\" Source_DisplayArg=\"Src1\" Message=\"hello\" Message_DisplayArg=\"hello\" Type=\"Warning\" Type_DisplayArg=\"Warning\" EventId=\"42\" EventId_DisplayArg=\"42\" Category=\"3\" Category_DisplayArg=\"3\" Data=\"ab\" />",
            null, "eventlogs/Custom.json|\"Index\":1,\"EntryType\":\"Warning\",\"InstanceId\":42,\"Source\":\"Src1\",\"Message\":\"hello\",\"Category\":3,")]
        [InlineData("<p:SetEventLogRetention TypeName=\"SetEventLogRetention\" Computer=\"localhost\" Computer_DisplayArg=\"localhost\" LogName=\"Application\" LogName_DisplayArg=\"Application\" RetainDays=\"30\" RetainDays_DisplayArg=\"30\" MaximumEventLogAction=\"OverwriteOlder\" />",
            null, "eventlogs/Application.json|\"OverflowAction\":\"OverwriteOlder\",\"MinimumRetentionDays\":30")]
        [InlineData("<p:SetEventLogRetention TypeName=\"SetEventLogRetention\" LogName=\"Application\" LogName_DisplayArg=\"Application\" RetainDays=\"30\" RetainDays_DisplayArg=\"30\" MaximumEventLogAction=\"OverwriteOlder\" />",
            null, "eventlogs/Application.json|\"OverflowAction\":\"OverwriteOlder\",\"MinimumRetentionDays\":30")]
        [InlineData("<p:BackupEventLog TypeName=\"BackupEventLog\" Computer=\"localhost\" Computer_DisplayArg=\"localhost\" Path=\"%F%/backup\" Path_DisplayArg=\"backup\" />",
            null, "backup/Application.evtx|\"InstanceId\":400,\"Source\":\"App1\",\"Message\":\"not included\"")]
        [InlineData("<p:ClearEventLogs TypeName=\"ClearEventLogs\" ComputerName=\"localhost\" ComputerName_DisplayArg=\"localhost\" />",
            null, "eventlogs/Application.json|\"Entries\":[]")]
        [InlineData("<p:RemoveEventLog TypeName=\"RemoveEventLog\" Computer=\"localhost\" Computer_DisplayArg=\"localhost\" LogName=\"Application\" LogName_DisplayArg=\"Application\" />",
            null, "eventlogs/Application.json|")]
        public void EventLogStep(string step, string expected, params string[] checks)
        {
            RunStep(SeedEventLogs(), Rules, step, expected, checks);
        }

        [Fact]
        public void ReadingAnEventLogThatDoesNotExistFails()
        {
            RunMistake(SeedEventLogs(), "<p:GetNEvents TypeName=\"GetNEvents\" Computer=\"localhost\" Computer_DisplayArg=\"localhost\" LogName=\"Nope\" LogName_DisplayArg=\"Nope\" Count=\"5\" Count_DisplayArg=\"5\" />",
                "Get N Events", "The event log 'Nope' on computer 'localhost' does not exist.");
        }

        [Theory]
        [InlineData("<p:ImportRegistryFile TypeName=\"ImportRegistryFile\" RegistryFile=\"%F%/in.reg\" RegistryFile_DisplayArg=\"in.reg\" />",
            null, "registry/HKEY_CURRENT_USER.json|{\"Software\\\\Fabrikam\":{\"Path\":{\"Type\":\"REG_SZ\",\"Data\":\"C:\\\\Fabrikam\"},\"Count\":{\"Type\":\"REG_DWORD\",\"Data\":10}}}")]
        [InlineData("<p:SearchRegistryKey TypeName=\"SearchRegistryKey\" BaseKey=\"HKLM\" Key=\"\\SOFTWARE\" Key_DisplayArg=\"SOFTWARE\" SearchText=\"widg\" SearchText_DisplayArg=\"widg\" />",
            "Keys: HKEY_LOCAL_MACHINE\\SOFTWARE\\Contoso\\Widgets\n")]
        [InlineData("<p:GetWindowsProductKey TypeName=\"GetWindowsProductKey\" />", "WindowsProductKey: " + ProductKey + "\n")]
        [InlineData("<p:BackupRegistry TypeName=\"BackupRegistry\" BackupPath=\"%F%/backup/registry.reg\" BackupPath_DisplayArg=\"registry.reg\" />",
            null, "backup/registry.reg|\"Size\"=dword:00000003")]
        public void RegistryStep(string step, string expected, params string[] checks)
        {
            RunStep(SeedRegistry(), "", step, expected, checks);
        }

        [Fact]
        public void ImportingARegistryFileThatDoesNotExistFails()
        {
            RunMistake(SeedRegistry(), "<p:ImportRegistryFile TypeName=\"ImportRegistryFile\" RegistryFile=\"/nonexistent/none.reg\" RegistryFile_DisplayArg=\"none.reg\" />",
                "Import Registry File", "Error opening the file.");
        }
    }
}
