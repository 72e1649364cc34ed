using System;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using Xunit;

namespace PolicyExecutionEngine.Tests
{
    /// <summary>
    /// The Hyper-V activities (virtual machines, snapshots, hardware, host; the VMM ones too), run
    /// against the Hyper-V and virtualmachinemanager stand-ins over a host seeded in the test's own
    /// state folder: web01 runs (two snapshots), db01 is off, app01 paused, old01 saved. In a step
    /// or check, %F% stands for that folder and %M% for this machine's name (the local host).
    /// </summary>
    public class HyperVTests
    {
        /// <summary>
        /// Fixed ids let checks name a VM's file directly; Ext is also the SwitchId the adapter
        /// information check expects, while Lab gets a fresh id because no check names it.
        /// </summary>
        private const string Web = "11111111-1111-1111-1111-111111111111", Db = "22222222-2222-2222-2222-222222222222",
            App = "33333333-3333-3333-3333-333333333333", Old = "44444444-4444-4444-4444-444444444444",
            Imp = "55555555-5555-5555-5555-555555555555", S1 = "aaaaaaaa-aaaa-aaaa-aaaa-aaaaaaaaaaaa",
            S2 = "bbbbbbbb-bbbb-bbbb-bbbb-bbbbbbbbbbbb", Ext = "eeeeeeee-eeee-eeee-eeee-eeeeeeeeeeee";

        /// <summary>
        /// The host folder is keyed by this machine's name because "localhost" and %M% both resolve
        /// here; Fill must run on any path built from it.
        /// </summary>
        private const string H = "hyperv/hosts/%M%/";

        /// <summary>
        /// Plain text replacement, so a string without either token passes through unchanged.
        /// </summary>
        private static string Fill(string text, string folder) => text.Replace("%F%", folder).Replace("%M%", Environment.MachineName);

        /// <summary>The seeded host; JSON is written with ' for ".</summary>
        private static string Seed()
        {
            // Each call gets its own folder, so one test's changes never reach another test's
            // seed.
            string folder = PolicyRunner.TempFolder();
            // The activities read and write their host state under the folder named by this
            // variable.
            Environment.SetEnvironmentVariable("PEE_STANDIN_STATE", folder);
            // Memory is in bytes: 2147483648 is 2 GiB, 1073741824 is 1 GiB, 536870912 is 512 MiB
            // and 1099511627776 is 1 TiB. web01's ParentSnapshotId S2 makes "After update" its
            // current snapshot, whose parent is the root "Before update". Only S1 carries a
            // Config, which restoring and exporting that snapshot read. imp01's recorded disk path
            // points nowhere, so the only copy of its disk is the one under the export's Virtual
            // Hard Disks folder. The .keep files exist only so that their folders exist.
            var files = new (string File, string Text)[]
            {
                (H + "host.json", "{'VirtualMachineMigrationEnabled':true}"),
                ("hyperv/hosts/HV02/host.json", "{'VirtualMachineMigrationEnabled':true}"),
                (H + "switches/External.json", "{'Name':'External','Id':'" + Ext + "','SwitchType':'External','NetAdapterInterfaceDescription':'Intel(R) Ethernet'}"),
                (H + "switches/Lab.json", "{'Name':'Lab','Id':'" + Guid.NewGuid() + "','SwitchType':'Internal'}"),
                (H + "resourcepools/VHD/Gold.json", "{'Name':'Gold','ResourcePoolType':'VHD','Paths':['%F%/pool1']}"),
                (H + "vms/" + Web + ".json", "{'Id':'" + Web + "','Name':'web01','State':'Running','Notes':'after','LastStartTime':'2024-01-01T00:00:00',"
                    + "'Memory':{'Startup':2147483648},'ParentSnapshotId':'" + S2 + "','ScsiControllers':[{'ControllerNumber':0},{'ControllerNumber':1}],"
                    + "'HardDrives':[{'ControllerType':'IDE','ControllerNumber':0,'ControllerLocation':0,'Path':'%F%/disks/web01.vhdx'}],"
                    + "'DvdDrives':[{'ControllerType':'IDE','ControllerNumber':1,'ControllerLocation':0,'Path':'%F%/media/tools.iso'}],"
                    + "'NetworkAdapters':[{'Name':'Network Adapter','SwitchName':'External','MacAddress':'00155D010203','DynamicMacAddressEnabled':false}],"
                    + "'ConnectAccess':[{'UserName':'CONTOSO\\\\bob'}],"
                    + "'Snapshots':[{'Id':'" + S1 + "','Name':'Before update','ParentSnapshotId':null,'State':'Off','CreationTime':'2024-02-01T10:00:00',"
                    + "'Config':{'Notes':'before','Memory':{'Startup':1073741824,'Minimum':536870912,'Maximum':1099511627776,'DynamicMemoryEnabled':false}}},"
                    + "{'Id':'" + S2 + "','Name':'After update','ParentSnapshotId':'" + S1 + "','State':'Running','CreationTime':'2024-03-01T10:00:00'}]}"),
                (H + "vms/" + Db + ".json", "{'Id':'" + Db + "','Name':'db01','State':'Off','ScsiControllers':[{'ControllerNumber':0}],"
                    + "'HardDrives':[{'ControllerType':'SCSI','ControllerNumber':0,'ControllerLocation':0,'Path':'%F%/disks/db01.vhdx'}]}"),
                (H + "vms/" + App + ".json", "{'Id':'" + App + "','Name':'app01','State':'Paused'}"),
                (H + "vms/" + Old + ".json", "{'Id':'" + Old + "','Name':'old01','State':'Saved'}"),
                ("export/imp01/Virtual Machines/" + Imp + ".vmcx", "{'Id':'" + Imp + "','Name':'imp01','HardDrives':[{'Path':'/gone/imp01.vhdx'}]}"),
                ("export/imp01/Virtual Hard Disks/imp01.vhdx", "imp01 disk"),
                ("disks/web01.vhdx", "web01 disk"), ("disks/db01.vhdx", "db01 disk"), ("media/tools.iso", "tools"), ("media/win.iso", "win"),
                ("vmm/MSSCVMMLibrary/win.iso", "win"), ("pool1/.keep", ""), ("pool2/.keep", ""), ("store/.keep", ""),
            };
            foreach (var (file, text) in files)
            {
                // File names are filled too, since H holds %M%.
                string path = Path.Combine(folder, Fill(file, folder));
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // Fill runs before the quote swap, and "\\\\" in this source is one escaped
                // backslash in the written JSON.
                File.WriteAllText(path, Fill(text, folder).Replace('\'', '"'));
            }
            return folder;
        }

        /// <summary>
        /// Runs the steps in one policy over the seeded host; checks that they succeeded and each
        /// "file|text" check: the file (a * matches any names; JSON compacted) holds text, does not
        /// when text starts with !, is gone when text is empty; "|text": the output holds text.
        /// </summary>
        private static void RunSteps(string steps, params string[] checks) => RunPolicy("", steps, checks);

        private static void RunPolicy(string variables, string steps, params string[] checks)
        {
            string folder = Seed();
            // Steps are filled before writing, so %F% and %M% never reach the policy.
            var (exit, output) = PolicyRunner.Run(PolicyRunner.Write(folder, variables, Fill(steps, folder)));

            // The runner's output is the failure message, so a failed step shows its log.
            Assert.True(exit == 0, output);
            // Checks are filled as well, so expected text can name %F% and %M%.
            foreach (string check in checks.Select(c => Fill(c, folder)))
            {
                // Split at the first '|', so the text may contain '|' but the file part may not.
                string file = check.Substring(0, check.IndexOf('|')), text = check.Substring(check.IndexOf('|') + 1);
                if (file == "")
                {
                    Assert.Contains(text, output);
                    continue;
                }
                string dir = Path.GetDirectoryName(Path.Combine(folder, file));
                // Only the file-name part may hold a wildcard; the folder part must be literal,
                // and a missing folder counts as no files.
                string[] paths = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(file)) : new string[0];
                // Empty text means no file may match; any other text needs at least one match.
                Assert.True(text == "" ? paths.Length == 0 : paths.Length > 0, file + ": " + paths.Length + " files");
                // JSON files are re-serialized compactly, in their own property order, so checks
                // can be written as "a":"b" with no spaces. The relaxed encoder keeps characters
                // such as + and non-ASCII unescaped. Other files are compared raw. Matches are
                // joined, so a positive check passes if any one file holds the text, and a
                // negative check fails if any one does.
                string content = string.Join("\n", paths.Select(p => File.ReadAllText(p)).Select(c => !c.TrimStart().StartsWith("{") ? c
                    : JsonSerializer.Serialize(JsonDocument.Parse(c).RootElement, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })));
                if (text.StartsWith("!"))
                    Assert.DoesNotContain(text.Substring(1), content);
                else
                    Assert.Contains(text, content);
            }
        }

        /// <summary>
        /// The extra attributes are inserted as they are, so they must already be valid XML
        /// attribute text.
        /// </summary>
        private static string VM(string activity, string vm, string more = "") =>
            "<p:" + activity + " TypeName=\"" + activity + "\" VMName=\"" + vm + "\" VMName_DisplayArg=\"" + vm + "\" " + more + " />";

        /// <summary>
        /// RestartVM must change LastStartTime from the seeded value. DeleteSavedState takes old01
        /// from Saved to Off. RemoveVM's empty text means the file must be gone. AddSCSIController
        /// numbers the new controller after db01's existing 0.
        /// </summary>
        [Theory]
        [InlineData("StartVM", "db01", "vms/" + Db + ".json|\"Name\":\"db01\",\"State\":\"Running\"", "vms/" + Db + ".json|!\"MacAddress\":\"000000000000\"")]
        [InlineData("ShutdownVM", "web01", "vms/" + Web + ".json|\"Name\":\"web01\",\"State\":\"Off\"")]
        [InlineData("PauseVM", "web01", "vms/" + Web + ".json|\"Name\":\"web01\",\"State\":\"Paused\"")]
        [InlineData("ResumeVM", "app01", "vms/" + App + ".json|\"Name\":\"app01\",\"State\":\"Running\"")]
        [InlineData("SaveVM", "web01", "vms/" + Web + ".json|\"Name\":\"web01\",\"State\":\"Saved\"")]
        [InlineData("RestartVM", "web01", "vms/" + Web + ".json|\"Name\":\"web01\",\"State\":\"Running\"", "vms/" + Web + ".json|!\"LastStartTime\":\"2024-01-01")]
        [InlineData("DeleteSavedState", "old01", "vms/" + Old + ".json|\"Name\":\"old01\",\"State\":\"Off\"")]
        [InlineData("RemoveVM", "app01", "vms/" + App + ".json|")]
        [InlineData("AddSCSIController", "db01", "vms/" + Db + ".json|\"ScsiControllers\":[{\"ControllerNumber\":0},{\"ControllerNumber\":1}]")]
        public void StateAndControllerStep(string activity, string vm, params string[] checks)
        {
            // Each check path is relative to the local host's folder.
            RunSteps(VM(activity, vm), checks.Select(c => H + c).ToArray());
        }

        [Theory]
        [InlineData("<p:StartVirtualMachine TypeName=\"StartVirtualMachine\" Computer=\"localhost\" Computer_DisplayArg=\"localhost\" />",
            H + "vms/" + Db + ".json|\"Name\":\"db01\",\"State\":\"Running\"", H + "vms/" + Old + ".json|\"Name\":\"old01\",\"State\":\"Running\"",
            H + "vms/" + App + ".json|\"Name\":\"app01\",\"State\":\"Paused\"")]
        [InlineData("<p:ShutdownVirtualMachine TypeName=\"ShutdownVirtualMachine\" Computer=\"%M%\" Computer_DisplayArg=\"%M%\" />",
            H + "vms/" + Web + ".json|\"Name\":\"web01\",\"State\":\"Off\"", H + "vms/" + App + ".json|\"Name\":\"app01\",\"State\":\"Paused\"")]
        [InlineData("<p:GetVirtualMachines TypeName=\"GetVirtualMachines\" Computer=\"localhost\" Computer_DisplayArg=\"localhost\" Action=\"List\" Action_DisplayArg=\"List\" />",
            "|web01: Running", "|db01: Off", "|app01: Paused", "|old01: Saved")]
        [InlineData("<p:CreateNewVM TypeName=\"CreateNewVM\" VMNAME=\"new01\" VMNAME_DisplayArg=\"new01\" OPTIONSET=\"Create New VHD\" MEMORYSTARTUPMEGABYTES=\"2048\" MEMORYSTARTUPMEGABYTES_DisplayArg=\"2048\""
            + " BOOTDEVICE=\"IDE\" VHDFILE=\"%F%/disks/new01.vhdx\" VHDFILE_DisplayArg=\"new01.vhdx\" VHDSIZEGIGABYTES=\"10\" VHDSIZEGIGABYTES_DisplayArg=\"10\" VMPATH=\"%F%/vms\" VMPATH_DisplayArg=\"vms\" SWITCH=\"External\" />",
            H + "vms/*.json|\"Name\":\"new01\",\"Path\":\"%F%/vms/new01\"", "disks/new01.vhdx|\"Size\":10737418240",
            H + "vms/*.json|\"Startup\":2147483648", H + "vms/*.json|\"StartupOrder\":[\"IDE\",\"CD\",\"LegacyNetworkAdapter\",\"Floppy\"]")]
        [InlineData("<p:ModifyVM TypeName=\"ModifyVM\" VMName=\"db01\" VMName_DisplayArg=\"db01\" NewName=\"db02\" NewName_DisplayArg=\"db02\" AutomaticStartAction=\"Start\" MemoryOption=\"Dynamic\""
            + " MinMemory=\"256\" MinMemory_DisplayArg=\"256\" MaxMemory=\"4096\" MaxMemory_DisplayArg=\"4096\" Notes=\"database\" Notes_DisplayArg=\"database\" />",
            H + "vms/" + Db + ".json|\"Name\":\"db02\"", H + "vms/" + Db + ".json|\"Notes\":\"database\",\"AutomaticStartAction\":\"Start\"",
            H + "vms/" + Db + ".json|\"Minimum\":268435456,\"Maximum\":4294967296,\"DynamicMemoryEnabled\":true")]
        [InlineData("<p:MoveVM TypeName=\"MoveVM\" VMName=\"db01\" VMName_DisplayArg=\"db01\" DestinationHostName=\"HV02\" DestinationHostName_DisplayArg=\"HV02\""
            + " DestinationStoragePath=\"%F%/hv02\" DestinationStoragePath_DisplayArg=\"hv02\" />",
            "hyperv/hosts/HV02/vms/" + Db + ".json|\"Path\":\"%F%/hv02/db01.vhdx\"", H + "vms/" + Db + ".json|", "disks/db01.vhdx|", "hv02/db01.vhdx|db01 disk")]
        [InlineData("<p:MoveVMStoragePath TypeName=\"MoveVMStoragePath\" VMName=\"db01\" VMName_DisplayArg=\"db01\" MoveOption=\"Same\" DestinationPath=\"%F%/store\" DestinationPath_DisplayArg=\"store\" KeepCopyOnSource=\"True\" />",
            H + "vms/" + Db + ".json|\"Path\":\"%F%/store\",\"ConfigurationLocation\":\"%F%/store\"", H + "vms/" + Db + ".json|\"Path\":\"%F%/store/db01.vhdx\"", "disks/db01.vhdx|db01 disk")]
        [InlineData("<p:ExportVM TypeName=\"ExportVM\" VMName=\"db01\" VMName_DisplayArg=\"db01\" ExportPath=\"%F%/out\" ExportPath_DisplayArg=\"out\" />",
            "out/db01/Virtual Machines/" + Db + ".vmcx|\"Path\":\"%F%/out/db01/Virtual Hard Disks/db01.vhdx\"", "out/db01/Virtual Hard Disks/db01.vhdx|db01 disk")]
        [InlineData("<p:ImportVM TypeName=\"ImportVM\" VMFilePath=\"%F%/export/imp01/Virtual Machines/" + Imp + ".vmcx\" VMFilePath_DisplayArg=\"imp01\" Clone=\"True\" VHDPath=\"%F%/imported\" />",
            H + "vms/*.json|\"Name\":\"imp01\"", H + "vms/*.json|\"Path\":\"%F%/imported/imp01.vhdx\"", H + "vms/" + Imp + ".json|", "imported/imp01.vhdx|imp01 disk")]
        [InlineData("<p:GrantConnectAccess TypeName=\"GrantConnectAccess\" VMName=\"web01\" VMName_DisplayArg=\"web01\" UserName=\"CONTOSO\\alice\" UserName_DisplayArg=\"alice\" />",
            H + "vms/" + Web + ".json|\"ConnectAccess\":[{\"UserName\":\"CONTOSO\\\\bob\"},{\"UserName\":\"CONTOSO\\\\alice\"}]")]
        [InlineData("<p:RevokeConnectAccess TypeName=\"RevokeConnectAccess\" VMName=\"web01\" VMName_DisplayArg=\"web01\" UserName=\"CONTOSO\\bob\" UserName_DisplayArg=\"bob\" />",
            H + "vms/" + Web + ".json|\"ConnectAccess\":[]")]
        public void VirtualMachineStep(string step, params string[] checks)
        {
            RunSteps(step, checks);
        }

        /// <summary>
        /// A first snapshot on db01 has no parent. Removing the root snapshot reparents its child
        /// to null. Restoring takes State from the snapshot and Notes and Memory from its Config,
        /// and the VM's ParentSnapshotId becomes S1. An exported snapshot carries that snapshot's
        /// notes and no snapshots of its own. In the last case, removing controller 0 takes db01's
        /// only drive with it; after the snapshot, restore and add, one controller numbered 0 and
        /// no drives remain.
        /// </summary>
        [Theory]
        [InlineData("<p:CreateSnapshot TypeName=\"CreateSnapshot\" VMName=\"db01\" VMName_DisplayArg=\"db01\" SnapshotName=\"Baseline\" SnapshotName_DisplayArg=\"Baseline\" />",
            H + "vms/" + Db + ".json|\"Name\":\"Baseline\",\"ParentSnapshotId\":null")]
        [InlineData("<p:GetAllSnapshotInformation TypeName=\"GetAllSnapshotInformation\" VMName=\"web01\" VMName_DisplayArg=\"web01\" />",
            "|SnapshotList: VMSnapshot (Name = 'Before update', VMName = 'web01'), VMSnapshot (Name = 'After update', VMName = 'web01')\n   SnapshotCount: 2\n")]
        [InlineData("<p:GetSnapshotInformation TypeName=\"GetSnapshotInformation\" VMName=\"web01\" VMName_DisplayArg=\"web01\" SnapshotId=\"" + S2 + "\" SnapshotId_DisplayArg=\"S2\" />",
            "|SnapshotType: Standard\n   VMId: " + Web + "\n   VirtualMachineName: web01\n   State: Running\n   Id: " + S2 + "\n   Name: After update\n",
            "|IsClustered: False\n   SizeOfSystemFiles: 0\n   ParentSnapshotId: " + S1 + "\n   ParentSnapshotName: Before update\n")]
        [InlineData("<p:RenameSnapshot TypeName=\"RenameSnapshot\" VMName=\"web01\" VMName_DisplayArg=\"web01\" SnapshotName=\"After update\" SnapshotName_DisplayArg=\"After\" NewSnapshotName=\"Patched\" NewSnapshotName_DisplayArg=\"Patched\" />",
            H + "vms/" + Web + ".json|\"Name\":\"Patched\"", H + "vms/" + Web + ".json|!\"After update\"")]
        [InlineData("<p:RemoveSnapshot TypeName=\"RemoveSnapshot\" VMName=\"web01\" VMName_DisplayArg=\"web01\" SnapshotName=\"Before update\" SnapshotName_DisplayArg=\"Before\" />",
            H + "vms/" + Web + ".json|\"Name\":\"After update\",\"ParentSnapshotId\":null", H + "vms/" + Web + ".json|!\"Before update\"")]
        [InlineData("<p:RestoreVMSnapshot TypeName=\"RestoreVMSnapshot\" VMName=\"web01\" VMName_DisplayArg=\"web01\" SnapshotName=\"Before update\" SnapshotName_DisplayArg=\"Before\" />",
            H + "vms/" + Web + ".json|\"Name\":\"web01\",\"State\":\"Off\",\"Notes\":\"before\"", H + "vms/" + Web + ".json|\"Memory\":{\"Startup\":1073741824",
            H + "vms/" + Web + ".json|\"ParentSnapshotId\":\"" + S1 + "\",\"ScsiControllers\"")]
        [InlineData("<p:ExportVMSnapshot TypeName=\"ExportVMSnapshot\" VMName=\"web01\" VMName_DisplayArg=\"web01\" SnapshotName=\"Before update\" SnapshotName_DisplayArg=\"Before\" Path=\"%F%/out\" Path_DisplayArg=\"out\" />",
            "out/web01/Virtual Machines/" + Web + ".vmcx|\"Notes\":\"before\"", "out/web01/Virtual Machines/" + Web + ".vmcx|\"Snapshots\":[]", "out/web01/Virtual Hard Disks/web01.vhdx|web01 disk")]
        [InlineData("<p:RemoveSCSIController TypeName=\"RemoveSCSIController\" VMName=\"db01\" VMName_DisplayArg=\"db01\" ControllerId=\"0\" ControllerId_DisplayArg=\"0\" />"
            + "<p:CreateSnapshot TypeName=\"CreateSnapshot\" VMName=\"db01\" VMName_DisplayArg=\"db01\" SnapshotName=\"Base\" SnapshotName_DisplayArg=\"Base\" />"
            + "<p:RestoreVMSnapshot TypeName=\"RestoreVMSnapshot\" VMName=\"db01\" VMName_DisplayArg=\"db01\" SnapshotName=\"Base\" SnapshotName_DisplayArg=\"Base\" />"
            + "<p:AddSCSIController TypeName=\"AddSCSIController\" VMName=\"db01\" VMName_DisplayArg=\"db01\" />",
            H + "vms/" + Db + ".json|\"ScsiControllers\":[{\"ControllerNumber\":0}],\"HardDrives\":[]")]
        public void SnapshotStep(string step, params string[] checks)
        {
            RunSteps(step, checks);
        }

        /// <summary>
        /// Dismounting keeps the drive and only empties its Path. A bare ISO name for DVDAdd
        /// resolves to the copy in the virtualmachinemanager library share. "COM 2" is stored as
        /// Number 2, and the pipe path \\.\pipe\web01 has every backslash doubled in JSON. 2048 MB
        /// is 2147483648 bytes. Named boot devices go first and the rest keep their default order.
        /// </summary>
        [Theory]
        [InlineData("RemoveSCSIController", "db01", "ControllerId=\"0\" ControllerId_DisplayArg=\"0\"", "\"ScsiControllers\":[],\"HardDrives\":[]")]
        [InlineData("AddVMNetworkAdapter", "db01", "SwitchName=\"Lab\" SwitchName_DisplayArg=\"Lab\" NicName=\"Backup\" NicName_DisplayArg=\"Backup\" IsLegacy=\"True\"",
            "{\"Name\":\"Backup\",\"IsLegacy\":true,\"SwitchName\":\"Lab\"")]
        [InlineData("DVDDismount", "web01", "DismountAll=\"True\"", "\"DvdDrives\":[{\"ControllerType\":\"IDE\",\"ControllerNumber\":1,\"ControllerLocation\":0,\"Path\":\"\"}]")]
        [InlineData("DVDModify", "db01", "ControllerNumber=\"1\" ControllerNumber_DisplayArg=\"1\" ControllerLocation=\"0\" ControllerLocation_DisplayArg=\"0\" NewControllerLocation=\"1\" DiskISOPath=\"%F%/media/win.iso\"",
            "{\"ControllerType\":\"IDE\",\"ControllerNumber\":1,\"ControllerLocation\":1,\"Path\":\"%F%/media/win.iso\"}")]
        [InlineData("DVDAdd", "db01", "ControllerNumber=\"1\" ControllerNumber_DisplayArg=\"1\" DiskISOPath=\"win.iso\" DiskISOPath_DisplayArg=\"win.iso\"",
            "{\"ControllerType\":\"IDE\",\"ControllerNumber\":1,\"ControllerLocation\":1,\"Path\":\"%F%/vmm/MSSCVMMLibrary/win.iso\"}")]
        [InlineData("DVDDelete", "db01", "DeleteAll=\"True\"", "\"DvdDrives\":[]")]
        [InlineData("DisableIntegrationService", "web01", "ServiceName=\"Shutdown\"", "{\"Name\":\"Shutdown\",\"Enabled\":false}")]
        [InlineData("EnableIntegrationService", "web01", "EnableAllServices=\"True\"", "{\"Name\":\"Guest Service Interface\",\"Enabled\":true}")]
        [InlineData("ModifySerialCOMPort", "web01", "ComPortID=\"COM 2\" Path=\"\\\\.\\pipe\\web01\" Path_DisplayArg=\"pipe\"", "{\"Number\":2,\"Path\":\"\\\\\\\\.\\\\pipe\\\\web01\"}")]
        [InlineData("SetVMCPUSettings", "db01", "CPUCount=\"2\" CPUCount_DisplayArg=\"2\" CPUMaximum=\"80\" CPUMaximum_DisplayArg=\"80\" Reserve=\"10\" Reserve_DisplayArg=\"10\" RelativeWeight=\"200\" RelativeWeight_DisplayArg=\"200\" CompatibilityForMigrationEnabled=\"True\"",
            "\"Count\":2,\"Maximum\":80,\"Reserve\":10,\"RelativeWeight\":200,\"MaximumCountPerNumaNode\"", "\"CompatibilityForMigrationEnabled\":true")]
        [InlineData("SetVMMemory", "db01", "MinMemory=\"256\" MinMemory_DisplayArg=\"256\" MaxMemory=\"2048\" MaxMemory_DisplayArg=\"2048\"", "\"Minimum\":268435456,\"Maximum\":2147483648")]
        [InlineData("VMSetBIOSOption", "db01", "NumLockStatus=\"On\" ChangeBootDeviceOrder=\"True\" BootDevice1=\"IDE\" BootDevice1_DisplayArg=\"IDE\" BootDevice2=\"LegacyNetworkAdapter\" BootDevice2_DisplayArg=\"Legacy\"",
            "\"NumLockEnabled\":true,\"StartupOrder\":[\"IDE\",\"LegacyNetworkAdapter\",\"CD\",\"Floppy\"]")]
        public void HardwareStep(string activity, string vm, string inputs, params string[] texts)
        {
            // Only web01 and db01 appear in these cases.
            string id = vm == "web01" ? Web : Db;
            RunSteps(VM(activity, vm, inputs), texts.Select(t => H + "vms/" + id + ".json|" + t).ToArray());
        }

        /// <summary>
        /// SwitchId is the seeded External switch's id. The host's migration counts, authentication
        /// type and metering interval are not seeded, so they show defaults. The internal adapter
        /// name comes from the Lab switch, and the external one from the
        /// NetAdapterInterfaceDescription of the External switch. ModifyHostInformation stores the
        /// MAC upper-cased, and it stores NumaSpanningEnabled under that casing whatever the
        /// input's casing.
        /// </summary>
        [Theory]
        [InlineData("<p:GetDVDDrives TypeName=\"GetDVDDrives\" VMName=\"web01\" VMName_DisplayArg=\"web01\" ControllerNumber=\"1\" ControllerNumber_DisplayArg=\"1\" />",
            "|DVDList: DvdDrive (VMName = 'web01', ControllerType = 'IDE', ControllerNumber = '1', ControllerLocation = '0', Path = '%F%/media/tools.iso')\n")]
        [InlineData("<p:ListVMNetworkAdapters TypeName=\"ListVMNetworkAdapters\" VMName=\"web01\" VMName_DisplayArg=\"web01\" LegacyNIC=\"False\" />",
            "|NICS: VMNetworkAdapter (Name = 'Network Adapter', VMName = 'web01', SwitchName = 'External', MacAddress = '00155D010203')\n   NICSCount: 1\n")]
        [InlineData("<p:VMNetworkAdapterInformation TypeName=\"VMNetworkAdapterInformation\" VMName=\"web01\" VMName_DisplayArg=\"web01\" NicName=\"Network Adapter\" NicName_DisplayArg=\"Network Adapter\" />",
            "|IsLegacy: False\n   IsManagementOs: False\n   SwitchName: External\n   SwitchId: " + Ext + "\n   Connected: True\n", "|MacAddress: 00155D010203\n   DynamicMacAddressEnabled: False\n",
            "|VMQWeight: 100\n", "|Status: Ok\n")]
        [InlineData("<p:GetHostInformation TypeName=\"GetHostInformation\" />",
            "|Name: %M%\n", "|MaximumStorageMigrations: 2\n   MaximumVirtualMachineMigrations: 2\n   VirtualMachineMigrationEnabled: True\n   VirtualMachineMigrationAuthenticationType: CredSSP\n",
            "|ResourceMeteringSaveInterval: 01:00:00\n", "|InternalNetworkAdapters: vEthernet (Lab)\n   ExternalNetworkAdapters: Intel(R) Ethernet\n")]
        [InlineData("<p:ModifyHostInformation TypeName=\"ModifyHostInformation\" MacAddressMinimum=\"00155d112200\" MacAddressMinimum_DisplayArg=\"min\" MaximumStorageMigrations=\"4\" MaximumStorageMigrations_DisplayArg=\"4\""
            + " VirtualMachinePathDefault=\"%F%/store\" VirtualMachinePathDefault_DisplayArg=\"store\" Numaspanningenabled=\"False\" VirtualMachineMigrationAuthenticationType=\"Kerberos\" />",
            H + "host.json|\"MacAddressMinimum\":\"00155D112200\"", H + "host.json|\"MaximumStorageMigrations\":4", H + "host.json|\"VirtualMachinePath\":\"%F%/store\"",
            H + "host.json|\"NumaSpanningEnabled\":false", H + "host.json|\"VirtualMachineMigrationAuthenticationType\":\"Kerberos\"")]
        [InlineData("<p:GetVMStoragePaths TypeName=\"GetVMStoragePaths\" ResourcePoolName=\"Gold\" ResourcePoolName_DisplayArg=\"Gold\" ResourcePoolType=\"VHD\" />",
            "|StoragePaths: VMStoragePath (Path = '%F%/pool1')\n   StoragePathCount: 1\n")]
        [InlineData("<p:AddVMStoragePath TypeName=\"AddVMStoragePath\" Path=\"%F%/pool2\" Path_DisplayArg=\"pool2\" ResourcePoolName=\"Gold\" ResourcePoolName_DisplayArg=\"Gold\" ResourcePoolType=\"VHD\" />",
            H + "resourcepools/VHD/Gold.json|\"Paths\":[\"%F%/pool1\",\"%F%/pool2\"]")]
        [InlineData("<p:RemoveVMStoragePath TypeName=\"RemoveVMStoragePath\" Path=\"%F%/pool1\" Path_DisplayArg=\"pool1\" ResourcePoolName=\"Gold\" ResourcePoolName_DisplayArg=\"Gold\" ResourcePoolType=\"VHD\" />",
            H + "resourcepools/VHD/Gold.json|\"Paths\":[]")]
        public void InformationAndHostStep(string step, params string[] checks)
        {
            RunSteps(step, checks);
        }

        /// <summary>A VM made by one step is started, snapshotted, shut down, changed, exported and removed by the next.</summary>
        [Fact]
        public void AVirtualMachineLivesThroughAPolicy()
        {
            // The export runs before RemoveVM, so it outlives the VM. The negative check still
            // matches the other seeded VM files, so it tests content rather than absence.
            RunSteps("<p:CreateNewVM TypeName=\"CreateNewVM\" VMNAME=\"life01\" VMNAME_DisplayArg=\"life01\" OPTIONSET=\"No VHD\" MEMORYSTARTUPMEGABYTES=\"1024\" MEMORYSTARTUPMEGABYTES_DisplayArg=\"1024\""
                + " BOOTDEVICE=\"CD\" VMPATH=\"%F%/vms\" VMPATH_DisplayArg=\"vms\" />"
                + VM("StartVM", "life01") + VM("CreateSnapshot", "life01", "SnapshotName=\"Fresh\" SnapshotName_DisplayArg=\"Fresh\"") + VM("ShutdownVM", "life01")
                + VM("ModifyVM", "life01", "Notes=\"changed\" Notes_DisplayArg=\"changed\"")
                + VM("ExportVM", "life01", "ExportPath=\"%F%/out\" ExportPath_DisplayArg=\"out\"") + VM("RemoveVM", "life01"),
                "out/life01/Virtual Machines/*.vmcx|\"Name\":\"life01\",\"Path\":\"%F%/vms/life01\",\"State\":\"Off\"",
                "out/life01/Virtual Machines/*.vmcx|\"Name\":\"Fresh\"", "out/life01/Virtual Machines/*.vmcx|\"Notes\":\"changed\"",
                H + "vms/*.json|!\"life01\"");
        }

        /// <summary>A flag the host reports (migration is enabled) goes on to the next step: ExportAll exports every VM.</summary>
        [Fact]
        public void AHostFlagGoesOnToTheNextStep()
        {
            // The seeded host.json has migration enabled, so Mig is true and ExportAll exports
            // app01 and web01 as well as db01.
            RunPolicy("<Variable x:TypeArguments=\"x:Boolean\" Name=\"Mig\" />",
                "<p:GetHostInformation TypeName=\"GetHostInformation\" VirtualMachineMigrationEnabled=\"[Mig]\" />"
                + VM("ExportVM", "db01", "ExportAll=\"[Mig]\" ExportPath=\"%F%/out\" ExportPath_DisplayArg=\"out\""),
                "out/app01/Virtual Machines/" + App + ".vmcx|\"Name\":\"app01\"", "out/web01/Virtual Hard Disks/web01.vhdx|web01 disk");
        }

        [Fact]
        public void StartingAVirtualMachineThatDoesNotExistFails()
        {
            string folder = Seed();
            var (exit, output) = PolicyRunner.Run(PolicyRunner.Write(folder, "", VM("StartVM", "nosuch")));

            // An unknown VM name must fail the run with exit code 1 and report the step as failed,
            // with the error naming that VM.
            Assert.Equal(1, exit);
            Assert.Contains("Start VM = Failed", output);
            Assert.Contains("Hyper-V was unable to find a virtual machine with name \"nosuch\".", output);
        }
    }
}
