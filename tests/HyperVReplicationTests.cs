using System;
using System.IO;
using System.Linq;
using Xunit;

namespace PolicyExecutionEngine.Tests
{
    /// <summary>
    /// The Hyper-V replication, failover and live migration activities, run against the Hyper-V
    /// stand-in over hosts seeded in the test's own state folder. This host (%M%) is a Replica
    /// server (storage replica/, three authorization entries, the folder fab/ of one is missing),
    /// has two migration networks and migration disabled; its VMs: web01 (off) replicates to HV02
    /// with 3 missed replications, app01's replication is suspended, old01's initial replication is
    /// under way, db01 has none, rep01 is the replica of a VM of hv01 (with a recovery point).
    /// HV02 authorizes %M% (storage hv02/) and allows migration. %F% stands for the state folder.
    /// </summary>
    public class HyperVReplicationTests
    {
        private const string Web = "11111111-1111-1111-1111-111111111111", Db = "22222222-2222-2222-2222-222222222222",
            App = "33333333-3333-3333-3333-333333333333", Old = "44444444-4444-4444-4444-444444444444", Rep = "55555555-5555-5555-5555-555555555555";

        private const string H = "hyperv/hosts/%M%/", H2 = "hyperv/hosts/HV02/";

        private static string Fill(string text, string folder) => text.Replace("%F%", folder).Replace("%M%", Environment.MachineName);

        /// <summary>A VM record (JSON with ' for "): its disk under disks/ and its replication, when given.</summary>
        private static string Vm(string id, string name, string disk, string replication, string more = "") =>
            "{'Id':'" + id + "','Name':'" + name + "','State':'Off'" + more + (disk == null ? "" : ",'HardDrives':[{'Path':'%F%/disks/" + disk + "'}]")
            + (replication == null ? "" : ",'Replication':{" + replication + "}") + "}";

        private static string Replication(string mode, string state, string more = "") =>
            "'Mode':'" + mode + "','State':'" + state + "','PrimaryServerName':'hv00.contoso.com','ReplicaServerName':'HV02'" + more;

        private static string Seed()
        {
            string folder = PolicyRunner.TempFolder();
            Environment.SetEnvironmentVariable("PEE_STANDIN_STATE", folder);
            var files = new (string File, string Text)[]
            {
                (H + "host.json", "{'VirtualMachineMigrationEnabled':false,'MigrationNetworks':[{'Subnet':'10.0.1.0/24','Priority':1},{'Subnet':'10.0.2.0/24','Priority':2}],"
                    + "'ReplicationServer':{'ReplicationEnabled':true,'DefaultStorageLocation':'%F%/replica'},'ReplicationAuthorizationEntries':["
                    + "{'AllowedPrimaryServer':'hv01.contoso.com','ReplicaStorageLocation':'%F%/replica','TrustGroup':'Lab'},"
                    + "{'AllowedPrimaryServer':'hv02.contoso.com','ReplicaStorageLocation':'%F%/replica','TrustGroup':'Partners'},"
                    + "{'AllowedPrimaryServer':'*.fabrikam.com','ReplicaStorageLocation':'%F%/fab','TrustGroup':'Partners'}]}"),
                (H2 + "host.json", "{'VirtualMachineMigrationEnabled':true,'ReplicationServer':{'ReplicationEnabled':true},"
                    + "'ReplicationAuthorizationEntries':[{'AllowedPrimaryServer':'%M%','ReplicaStorageLocation':'%F%/hv02','TrustGroup':'Lab'}]}"),
                (H + "vms/" + Web + ".json", Vm(Web, "web01", "web01.vhdx", Replication("Primary", "Replicating",
                    ",'LastReplicationTime':'2024-05-01T10:00:00','Statistics':{'SuccessfulReplicationCount':12,'MissedReplicationCount':3}"))),
                (H + "vms/" + App + ".json", Vm(App, "app01", "app01.vhdx", Replication("Primary", "Suspended",
                    ",'LastReplicationTime':'2024-05-01T10:00:00','SuspendedTime':'2024-05-01T11:00:00','Statistics':{'SuccessfulReplicationCount':4}"))),
                (H + "vms/" + Old + ".json", Vm(Old, "old01", null, Replication("Primary", "InitialReplicationInProgress"))),
                (H + "vms/" + Db + ".json", Vm(Db, "db01", "db01.vhdx", null)),
                (H + "vms/" + Rep + ".json", Vm(Rep, "rep01", null, Replication("Replica", "Replicating"),
                    ",'Snapshots':[{'Id':'" + Guid.NewGuid() + "','Name':'rep01 - Standard Replica','SnapshotType':'Replica'}]")),
                (H2 + "vms/" + Web + ".json", Vm(Web, "web01", null, Replication("Replica", "Replicating"), ",'Path':'%F%/hv02/web01'")),
                (H2 + "vms/" + App + ".json", Vm(App, "app01", null, Replication("Replica", "Replicating"), ",'Path':'%F%/hv02/app01'")),
                ("disks/web01.vhdx", "web01 disk"), ("disks/app01.vhdx", "app01 disk"), ("disks/db01.vhdx", "db01 disk"),
                ("replica/.keep", ""), ("replica2/.keep", ""), ("hv02/.keep", ""),
            };
            foreach (var (file, text) in files)
            {
                string path = Path.Combine(folder, Fill(file, folder));
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, Fill(text, folder).Replace('\'', '"'));
            }
            return folder;
        }

        /// <summary>
        /// Runs the steps in one policy over the seeded hosts; checks that they succeeded and each
        /// "file|text" check: the file (JSON compacted) holds text, does not when text starts with
        /// !, is gone when text is empty; "|text": the output holds text.
        /// </summary>
        private static void RunSteps(string steps, params string[] checks) => RunPolicy("", steps, checks);

        private static void RunPolicy(string variables, string steps, params string[] checks)
        {
            string folder = Seed();
            var (exit, output) = PolicyRunner.Run(PolicyRunner.Write(folder, NoItem + variables, Fill(steps, folder)));

            Assert.True(exit == 0, output);
            foreach (string check in checks.Select(c => Fill(c, folder)))
            {
                string file = check.Substring(0, check.IndexOf('|')), text = check.Substring(check.IndexOf('|') + 1);
                if (file == "")
                {
                    Assert.True(output.Contains(text), "Not found: " + text + "\n" + output);
                    continue;
                }
                PolicyRunner.CheckStateFile(folder, check);
            }
        }

        /// <summary>An object variable left unset, for linked items an activity requires bound (AddMigrationNetwork's).</summary>
        private const string NoItem = "<Variable x:TypeArguments=\"x:Object\" Name=\"None\" />";

        private static string Step(string activity, string inputs) => "<p:" + activity + " TypeName=\"" + activity + "\" " + inputs + " />";

        private static string VM(string activity, string vm, string more = "") =>
            Step(activity, "VMName=\"" + vm + "\" VMName_DisplayArg=\"" + vm + "\" " + more);

        [Theory]
        [InlineData("AddMigrationNetwork", "Subnet=\"10.0.3.0/24\" Subnet_DisplayArg=\"net\" Subnet_Item=\"[None]\" Priority=\"0\" Priority_DisplayArg=\"0\" Priority_Item=\"[None]\"",
            H + "host.json|\"MigrationNetworks\":[{\"Subnet\":\"10.0.3.0/24\",\"Priority\":0},{\"Subnet\":\"10.0.1.0/24\",\"Priority\":1},")]
        [InlineData("AddMigrationNetwork", "Subnet=\"fd00:10::/64\" Subnet_DisplayArg=\"net\" Subnet_Item=\"[None]\" Priority_Item=\"[None]\"", H + "host.json|{\"Subnet\":\"fd00:10::/64\",\"Priority\":3}")]
        [InlineData("GetMigrationNetworks", "MigSubnet=\"10.0.*\" MigSubnet_DisplayArg=\"net\" NetPriority=\"2\" NetPriority_DisplayArg=\"2\"",
            "|MigrationNetworks: VMMigrationNetwork (Subnet = '10.0.2.0/24', Priority = '2')\n   MigrationNetworksCount: 1\n")]
        [InlineData("RemoveMigrationNetwork", "Subnet=\"10.0.1.0/24\" Subnet_DisplayArg=\"net\"", H + "host.json|\"MigrationNetworks\":[{\"Subnet\":\"10.0.2.0/24\",\"Priority\":2}]")]
        [InlineData("UpdateMigrationNetwork", "MigSubnet=\"10.0.2.0/24\" MigSubnet_DisplayArg=\"net\" NewPriority=\"0\" NewPriority_DisplayArg=\"0\" NewMigSubnet=\"10.0.20.0/24\" NewMigSubnet_DisplayArg=\"new\"",
            H + "host.json|\"MigrationNetworks\":[{\"Subnet\":\"10.0.20.0/24\",\"Priority\":0},{\"Subnet\":\"10.0.1.0/24\",\"Priority\":1}]")]
        [InlineData("ReplicationHostEnableReplication", "DefaultReplicationLocalPath=\"%F%/replica2\" DefaultReplicationLocalPath_DisplayArg=\"replica2\" AllowReplicationFromAnyServer=\"True\"",
            H + "host.json|\"ReplicationAllowedFromAnyServer\":true", H + "host.json|\"DefaultStorageLocation\":\"%F%/replica2\"")]
        [InlineData("ReplicationHostDisableReplication", "", H + "host.json|\"ReplicationServer\":{\"ReplicationEnabled\":false")]
        [InlineData("ReplicationHostModifyReplicationSettings", "DefaultReplicationLocalPath=\"%F%/replica2\" DefaultReplicationLocalPath_DisplayArg=\"replica2\" MonitoringIntervalTimeSpan=\"1.00:00:00\" MonitoringIntervalTimeSpan_DisplayArg=\"1 day\""
            + " MonitoringStartTime=\"02:30:00\" MonitoringStartTime_DisplayArg=\"2:30\"", H + "host.json|\"MonitoringInterval\":\"1.00:00:00\",\"MonitoringStartTime\":\"02:30:00\"", H + "host.json|\"DefaultStorageLocation\":\"%F%/replica2\"")]
        [InlineData("ReplicationHostModifyReplicationSettings", "AllowReplicationFromAnyServer=\"True\"", H + "host.json|\"ReplicationAllowedFromAnyServer\":true")]
        [InlineData("ReplicationHostGetReplicationConfigurationInformation", "",
            "|ReplicationEnabled: True\n   ReplicationAllowedFromAnyServer: False\n   AllowedAuthenticationType: Kerberos\n   KerberosAuthenticationPort: 80\n"
            + "   MonitoringInterval: 12:00:00\n   MonitoringStartTime: 15:00:00\n   DefaultStorageLocation: %F%/replica\n   OperationalStatus: Degraded\n"
            + "   StatusDescriptions: The storage location '%F%/fab' cannot be found.\n   AuthorizationEntries: VMReplicationAuthorizationEntry (AllowedPrimaryServer = 'hv01.contoso.com', "
            + "ReplicaStorageLocation = '%F%/replica', TrustGroup = 'Lab'), VMReplicationAuthorizationEntry (AllowedPrimaryServer = 'hv02.contoso.com'")]
        [InlineData("ReplicationAuthorityEntryAddition", "PrimaryServer=\"hv03.contoso.com\" PrimaryServer_DisplayArg=\"hv03\" ReplicaStorageLocation=\"%F%/replica2\""
            + " ReplicaStorageLocation_DisplayArg=\"replica2\" TrustGroupName=\"Lab\" TrustGroupName_DisplayArg=\"Lab\"",
            H + "host.json|{\"AllowedPrimaryServer\":\"hv03.contoso.com\",\"ReplicaStorageLocation\":\"%F%/replica2\",\"TrustGroup\":\"Lab\"}]")]
        [InlineData("ReplicationAuthorityInformation", "PrimaryServer=\"*.contoso.com\" PrimaryServer_DisplayArg=\"contoso\" ReplicaStorageLocation=\"*\" ReplicaStorageLocation_DisplayArg=\"any\""
            + " TrustGroupName=\"Partners\" TrustGroupName_DisplayArg=\"Partners\"",
            "|ReplAuthEntry: VMReplicationAuthorizationEntry (AllowedPrimaryServer = 'hv02.contoso.com', ReplicaStorageLocation = '%F%/replica', TrustGroup = 'Partners')\n   ReplAuthEntryRowCount: 1\n")]
        [InlineData("ReplicationAuthorityModify", "CurrentPrimaryServer=\"hv01.contoso.com\" CurrentPrimaryServer_DisplayArg=\"hv01\" CurrentReplicaStorageLocation=\"%F%/replica\""
            + " CurrentReplicaStorageLocation_DisplayArg=\"replica\" CurrentTrustGroupName=\"Lab\" CurrentTrustGroupName_DisplayArg=\"Lab\" NewReplicaStorageLocation=\"%F%/replica2\""
            + " NewReplicaStorageLocation_DisplayArg=\"replica2\" NewTrustGroupName=\"Core\" NewTrustGroupName_DisplayArg=\"Core\"",
            H + "host.json|{\"AllowedPrimaryServer\":\"hv01.contoso.com\",\"ReplicaStorageLocation\":\"%F%/replica2\",\"TrustGroup\":\"Core\"}")]
        [InlineData("ReplicationAuthorityEntryRemove", "UsePrimaryServerorTrustGroupName=\"Trust Group Name\" SrvTrustName=\"Partners\" SrvTrustName_DisplayArg=\"Partners\"",
            H + "host.json|\"ReplicationAuthorizationEntries\":[{\"AllowedPrimaryServer\":\"hv01.contoso.com\",\"ReplicaStorageLocation\":\"%F%/replica\",\"TrustGroup\":\"Lab\"}]")]
        [InlineData("ReplicationAuthorityEntryRemove", "RemoveAllEntries=\"True\"", H + "host.json|\"ReplicationAuthorizationEntries\":[]")]
        public void HostStep(string activity, string inputs, params string[] checks)
        {
            RunSteps(Step(activity, inputs), checks);
        }

        [Theory]
        [InlineData("<p:ReplicationVMGetReplicationInformationforOneVM TypeName=\"ReplicationVMGetReplicationInformationforOneVM\" VMName=\"web01\" VMName_DisplayArg=\"web01\" />",
            "|ReplicationState: Replicating\n   ReplicationHealth: Warning\n   ReplicationMode: Primary\n   PrimaryServerName: hv00.contoso.com\n   ReplicaServerName: HV02\n"
            + "   ReplicaServerPort: 80\n   AuthenticationType: Kerberos\n")]
        [InlineData("<p:ReplicationVMGetReplicationInformationforAllVMs TypeName=\"ReplicationVMGetReplicationInformationforAllVMs\" />",
            "|VMReplication (VMName = 'web01', State = 'Replicating', Mode = 'Primary')", "|VMReplication (VMName = 'rep01', State = 'Replicating', Mode = 'Replica')",
            "|VMReplication (VMName = 'old01', State = 'InitialReplicationInProgress', Mode = 'Primary')", "|VMReplicationRowCount: 4\n")]
        [InlineData("<p:ReplicationStatisticsGetInformationforAllVMS TypeName=\"ReplicationStatisticsGetInformationforAllVMS\" />",
            "|VMReplicationStatistics (VMName = 'app01', ReplicationState = 'Suspended', ReplicationHealth = 'Warning')",
            "|VMReplicationStatistics (VMName = 'rep01', ReplicationState = 'Replicating', ReplicationHealth = 'Normal')", "|ReplicationRowCount: 4\n")]
        [InlineData("<p:ReplicationStatisticsReset TypeName=\"ReplicationStatisticsReset\" VMName=\"web01\" VMName_DisplayArg=\"web01\" />",
            H + "vms/" + Web + ".json|\"SuccessfulReplicationCount\":0,\"MissedReplicationCount\":0", H + "vms/" + App + ".json|\"SuccessfulReplicationCount\":4")]
        [InlineData("<p:ReplicationVMSuspendReplication TypeName=\"ReplicationVMSuspendReplication\" SuspendForAllVMS=\"True\" />",
            H + "vms/" + Web + ".json|\"Mode\":\"Primary\",\"State\":\"Suspended\"", H + "vms/" + Old + ".json|\"State\":\"InitialReplicationInProgress\"")]
        [InlineData("<p:ReplicationVMResumeReplication TypeName=\"ReplicationVMResumeReplication\" VMName=\"app01\" VMName_DisplayArg=\"app01\" />",
            H + "vms/" + App + ".json|\"Mode\":\"Primary\",\"State\":\"Replicating\"", H + "vms/" + App + ".json|!\"MissedReplicationCount\":0",
            H + "vms/" + App + ".json|\"SuccessfulReplicationCount\":5", "hv02/app01/app01.vhdx|app01 disk")]
        [InlineData("<p:ReplicationVMStopReplication TypeName=\"ReplicationVMStopReplication\" VMName=\"web01\" VMName_DisplayArg=\"web01\" />",
            H + "vms/" + Web + ".json|\"State\":\"WaitingForStartResynchronize\"")]
        [InlineData("<p:ReplicationVMStopInitialReplication TypeName=\"ReplicationVMStopInitialReplication\" VMName=\"old01\" VMName_DisplayArg=\"old01\" />",
            H + "vms/" + Old + ".json|\"State\":\"ReadyForInitialReplication\"")]
        [InlineData("<p:ReplicationVMDeleteReplicationConfig TypeName=\"ReplicationVMDeleteReplicationConfig\" VMName=\"web01\" VMName_DisplayArg=\"web01\" />",
            H + "vms/" + Web + ".json|!\"Replication\"", H2 + "vms/" + Web + ".json|\"Mode\":\"Replica\"")]
        public void VirtualMachineStep(string step, params string[] checks)
        {
            RunSteps(step, checks);
        }

        /// <summary>
        /// A planned failover is prepared on the primary (its changes sent to the replica) and
        /// cancelled; the replica is failed over and the failover completed (its recovery point goes).
        /// </summary>
        [Theory]
        [InlineData("StartVMFailover", "web01", "", H + "vms/" + Web + ".json|\"State\":\"PreparedForFailover\"", "hv02/web01/web01.vhdx|web01 disk")]
        [InlineData("StopVMFailover", "web01", "StartVMFailover", H + "vms/" + Web + ".json|\"Mode\":\"Primary\",\"State\":\"Replicating\"")]
        [InlineData("StartVMFailover", "rep01", "", H + "vms/" + Rep + ".json|\"State\":\"FailedOverWaitingCompletion\"")]
        [InlineData("CompleteVMFailover", "rep01", "StartVMFailover", H + "vms/" + Rep + ".json|\"State\":\"FailedOver\"", H + "vms/" + Rep + ".json|\"Snapshots\":[]")]
        public void FailoverStep(string activity, string vm, string before, params string[] checks)
        {
            RunSteps((before == "" ? "" : VM(before, vm)) + VM(activity, vm), checks);
        }

        /// <summary>db01 is replicated to HV02: its replica is made there, the initial replication copies its disk, its statistics count it.</summary>
        [Fact]
        public void AVirtualMachineIsReplicatedToItsReplicaServer()
        {
            RunSteps(VM("ReplicationVMEnableReplication", "db01", "ReplicaServer=\"HV02\" ReplicaServer_DisplayArg=\"HV02\" ReplicaServerPort=\"80\" ReplicaServerPort_DisplayArg=\"80\""
                    + " CompressionEnabled=\"True\" ReplicateHostKvpItems=\"True\"")
                + VM("ReplicationVMStartInitialReplication", "db01") + VM("ReplicationStatisticsGetInformationforOneVM", "db01"),
                H2 + "vms/" + Db + ".json|\"Path\":\"%F%/hv02/db01\"", H2 + "vms/" + Db + ".json|\"Path\":\"%F%/hv02/db01/db01.vhdx\"",
                H2 + "vms/" + Db + ".json|{\"Mode\":\"Replica\",\"State\":\"Replicating\"", "hv02/db01/db01.vhdx|db01 disk",
                H + "vms/" + Db + ".json|\"ReplicaServerName\":\"HV02\",\"ReplicaServerPort\":80,\"AuthenticationType\":\"Kerberos\",\"CompressionEnabled\":true,\"BypassProxyServer\":false",
                H + "vms/" + Db + ".json|\"SuccessfulReplicationCount\":1,\"MissedReplicationCount\":0,\"ReplicationErrors\":0,\"ReplicatedSize\":9",
                "|VirtualMachineName: db01\n   ReplicationState: Replicating\n   ReplicationHealth: Normal\n");
        }

        /// <summary>The statistics of web01: the size of its disk written since its last replication goes on to the next step.</summary>
        [Fact]
        public void PendingReplicationSizeGoesOnToTheNextStep()
        {
            RunPolicy("<Variable x:TypeArguments=\"x:Int64\" Name=\"Pending\" />",
                VM("ReplicationStatisticsGetInformationforOneVM", "web01", "PendingReplicationSize=\"[Pending]\"") + ControlTests.Say("pending {0}", "Input0=\"[Pending]\""),
                "|VirtualMachineName: web01\n   ReplicationState: Replicating\n   ReplicationHealth: Warning\n   LastReplicationTime: 5/1/2024 10:00:00",
                "|PendingReplicationSize: 10\n   MissedReplicationCount: 3\n", "|FormattedString: pending 10\n");
        }

        /// <summary>A VM moves to HV02 once migration is enabled here; migration is then disabled again.</summary>
        [Fact]
        public void MigrationIsEnabledForAMoveAndDisabledAgain()
        {
            RunSteps(Step("EnableMigration", "") + VM("MoveVM", "db01", "DestinationHostName=\"HV02\" DestinationHostName_DisplayArg=\"HV02\""
                    + " DestinationStoragePath=\"%F%/hv02\" DestinationStoragePath_DisplayArg=\"hv02\"") + Step("DisableMigration", ""),
                H2 + "vms/" + Db + ".json|\"Name\":\"db01\"", H + "vms/" + Db + ".json|", H + "host.json|\"VirtualMachineMigrationEnabled\":false");
        }

        [Fact]
        public void ReplicatingToAPortTheReplicaServerDoesNotListenOnFails()
        {
            string folder = Seed();
            var (exit, output) = PolicyRunner.Run(PolicyRunner.Write(folder, "", VM("ReplicationVMEnableReplication", "db01",
                "ReplicaServer=\"HV02\" ReplicaServer_DisplayArg=\"HV02\" ReplicaServerPort=\"443\" ReplicaServerPort_DisplayArg=\"443\"")));

            Assert.Equal(1, exit);
            Assert.Contains("Replication VM Enable Replication = Failed", output);
            Assert.Contains("The Replica server 'HV02' does not listen on port 443 for Kerberos authentication.", output);
        }
    }
}
