using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.Encodings.Web;
using System.Text.Json;
using Xunit;

namespace PolicyExecutionEngine.Tests
{
    /// <summary>
    /// The Hyper-V disk, switch and resource pool activities, run against the Hyper-V stand-in over a
    /// host seeded in the test's own state folder: disks base.vhdx (dynamic, 4 MB of data), child.avhdx
    /// (differencing on base, 2 MB), copy.vhdx (another disk), slack.vhdx (1 MB of data in an 8 MB data
    /// area), broken.avhdx (its parent is not the one it was made from), web01.vhd (fixed), db01.vhdx and
    /// logs.vhdx; VM db01 (off; db01.vhdx on SCSI 0:0 in pool Gold, logs.vhdx on IDE 0:0), web01 (running,
    /// on the processor pool Cpu); switches External and Lab; pools Gold and Bronze (VHD), Net
    /// (Ethernet, holds External) and Cpu (Processor, metered). In a step or check, %F% stands for the
    /// folder, %D% for its disks folder and %M% for this machine's name.
    /// </summary>
    public class HyperVStorageTests
    {
        /// <summary>
        /// BaseId and CopyId are disk identifiers. broken.avhdx has copy.vhdx as its parent path
        /// but BaseId as its parent identifier, the mismatch TestVHDforErrors reports. Ext and
        /// LabId are the switch Ids pool Net lists in VMSwitches.
        /// </summary>
        private const string Web = "11111111-1111-1111-1111-111111111111", Db = "22222222-2222-2222-2222-222222222222",
            Ext = "eeeeeeee-eeee-eeee-eeee-eeeeeeeeeeee", LabId = "dddddddd-dddd-dddd-dddd-dddddddddddd",
            BaseId = "B0000000-0000-0000-0000-000000000000", CopyId = "C0000000-0000-0000-0000-000000000000";

        /// <summary>
        /// VmDb and VmWeb end in |, so a check is the prefix plus the text to find.
        /// </summary>
        private const string H = "hyperv/hosts/%M%/", VmDb = H + "vms/" + Db + ".json|", VmWeb = H + "vms/" + Web + ".json|";

        /// <summary>
        /// Steps and checks must both write disk paths with %D%, so they fill to the same text,
        /// folder plus "/disks", and compare equal.
        /// </summary>
        private static string Fill(string text, string folder) =>
            text.Replace("%D%", folder + "/disks").Replace("%F%", folder).Replace("%M%", Environment.MachineName);

        /// <summary>A disk file: its header line, then a data area of that many bytes.</summary>
        private static (string, string, long) Disk(string name, string type, long size, long used, long area, string more = "") =>
            ("disks/" + name, "{'VhdFormat':'" + (name.EndsWith(".vhd") ? "VHD" : "VHDX") + "','VhdType':'" + type + "','Size':" + size
                + ",'BlockSize':" + (type == "Fixed" ? 0 : 2097152) + ",'LogicalSectorSize':512,'PhysicalSectorSize':4096,'UsedBytes':" + used + more + "}", area);

        private static string Seed()
        {
            string folder = PolicyRunner.TempFolder();
            Environment.SetEnvironmentVariable("PEE_STANDIN_STATE", folder);
            // Area is -1 for a plain state file and the data size in bytes for a disk. Worked
            // numbers: base 4194304 plus child 2097152 makes the 6291456 a merge or convert
            // yields. slack holds 1048576 used in 8388608, what Full optimize shrinks to.
            // web01.vhd is 16777216 bytes, 16 MB. big.vhdx grows its file by 3221225472 bytes on
            // every seed.
            var files = new (string File, string Text, long Area)[]
            {
                (H + "host.json", "{'MountedDisks':[{'Path':'%D%/slack.vhdx','DiskNumber':7,'ReadOnly':true,'NoDriveLetter':false}]}", -1),
                (H + "switches/External.json", "{'Name':'External','Id':'" + Ext + "','SwitchType':'External','NetAdapterInterfaceDescription':'Intel(R) Ethernet'}", -1),
                (H + "switches/Lab.json", "{'Name':'Lab','Id':'" + LabId + "','SwitchType':'Internal','Extensions':[{'Name':'Microsoft NDIS Capture','Enabled':true}]}", -1),
                (H + "resourcepools/VHD/Gold.json", "{'Name':'Gold','ResourcePoolType':'VHD','ParentName':'Primordial','Paths':['%D%']}", -1),
                (H + "resourcepools/VHD/Bronze.json", "{'Name':'Bronze','ResourcePoolType':'VHD','ParentName':'Gold','Paths':['%F%/pool1']}", -1),
                (H + "resourcepools/Ethernet/Net.json", "{'Name':'Net','ResourcePoolType':'Ethernet','VMSwitches':['" + Ext + "']}", -1),
                (H + "resourcepools/Processor/Cpu.json", "{'Name':'Cpu','ResourcePoolType':'Processor','ResourceMeteringEnabled':true,'MeteringStartTime':'2024-01-01T00:00:00'}", -1),
                (H + "vms/" + Db + ".json", "{'Id':'" + Db + "','Name':'db01','State':'Off','ScsiControllers':[{'ControllerNumber':0}],'HardDrives':["
                    + "{'ControllerType':'SCSI','ControllerNumber':0,'ControllerLocation':0,'Path':'%D%/db01.vhdx','PoolName':'Gold'},"
                    + "{'ControllerType':'IDE','ControllerNumber':0,'ControllerLocation':0,'Path':'%D%/logs.vhdx'}]}", -1),
                (H + "vms/" + Web + ".json", "{'Id':'" + Web + "','Name':'web01','State':'Running','Memory':{'Startup':2147483648},'Processor':{'ResourcePoolName':'Cpu'},"
                    + "'HardDrives':[{'ControllerType':'IDE','ControllerNumber':0,'ControllerLocation':0,'Path':'%D%/web01.vhd'}],"
                    + "'NetworkAdapters':[{'Name':'Network Adapter','SwitchName':'External'}]}", -1),
                Disk("base.vhdx", "Dynamic", 1073741824, 4194304, 4194304, ",'DiskIdentifier':'" + BaseId + "'"),
                Disk("copy.vhdx", "Dynamic", 1073741824, 0, 0, ",'DiskIdentifier':'" + CopyId + "'"),
                Disk("child.avhdx", "Differencing", 1073741824, 2097152, 2097152, ",'ParentPath':'%D%/base.vhdx','ParentIdentifier':'" + BaseId + "'"),
                Disk("broken.avhdx", "Differencing", 1073741824, 0, 0, ",'ParentPath':'%D%/copy.vhdx','ParentIdentifier':'" + BaseId + "'"),
                Disk("slack.vhdx", "Dynamic", 67108864, 1048576, 8388608),
                Disk("web01.vhd", "Fixed", 16777216, 0, 16777216),
                Disk("db01.vhdx", "Dynamic", 2147483648, 0, 0),
                Disk("logs.vhdx", "Dynamic", 536870912, 0, 0),
                Disk("big.vhdx", "Dynamic", 4294967296, 3221225472, 3221225472),
                ("pool1/.keep", "", -1), ("pool2/.keep", "", -1),
            };
            foreach (var (file, text, area) in files)
            {
                string path = Path.Combine(folder, Fill(file, folder));
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                // Only disks get the newline, which ends the header line the checks read; the data
                // area begins after it.
                File.WriteAllText(path, Fill(text, folder).Replace('\'', '"') + (area >= 0 ? "\n" : ""));
                // Extends the file past the header by area bytes; an area of 0 leaves just the
                // header line.
                if (area > 0)
                    using (var stream = File.OpenWrite(path))
                        stream.SetLength(stream.Length + area);
            }
            return folder;
        }

        /// <summary>
        /// Runs the steps in one policy over the seeded host; checks that they succeeded and each
        /// "file|text" check: the file (JSON compacted; of a disk, its header line) holds text, does not
        /// when text starts with !, is gone when text is empty, has a data area of N bytes for "@N";
        /// "|text": the output holds text.
        /// </summary>
        private static void RunSteps(string steps, params string[] checks) => RunPolicy("", steps, checks);

        private static void RunPolicy(string variables, string steps, params string[] checks)
        {
            string folder = Seed();
            // No NoItem here, unlike the replication tests; no step binds [None].
            var (exit, output) = PolicyRunner.Run(PolicyRunner.Write(folder, variables, Fill(steps, folder)));

            Assert.True(exit == 0, output);
            foreach (string check in checks.Select(c => Fill(c, folder)))
            {
                string file = check.Substring(0, check.IndexOf('|')), text = check.Substring(check.IndexOf('|') + 1);
                if (file == "")
                {
                    Assert.Contains(text, output);
                    continue;
                }
                string path = Path.Combine(folder, file);
                // Empty text means the file must be gone; any other text first needs the file
                // present.
                Assert.True(text == "" ? !File.Exists(path) : File.Exists(path), file + (text == "" ? " is there" : " is missing"));
                if (text == "")
                    continue;
                string content = File.ReadAllText(path);
                // .avhdx does not contain ".vhd", so differencing disks need the second test. A
                // disk file without a newline would throw below.
                bool disk = path.Contains(".vhd") || path.Contains(".avhd");
                string header = disk ? content.Substring(0, content.IndexOf('\n')) : content;
                if (text.StartsWith("@"))
                {
                    // Data area is the file length less the header and its newline. A fixed 8 MB
                    // disk gives 8388608.
                    Assert.Equal(long.Parse(text.Substring(1)), new FileInfo(path).Length - header.Length - 1);
                    continue;
                }
                // Re-serializing compacts the header to no spaces in the file's own property
                // order; relaxed escaping keeps characters such as + unescaped, so checks are
                // written in that form.
                header = JsonSerializer.Serialize(JsonDocument.Parse(header).RootElement, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });
                if (text.StartsWith("!"))
                    Assert.DoesNotContain(text.Substring(1), header);
                else
                    Assert.Contains(text, header);
            }
        }

        private static string Step(string activity, string inputs) => "<p:" + activity + " TypeName=\"" + activity + "\" " + inputs + " />";

        /// <summary>An input and the display text the designer gives it.</summary>
        private static string In(string name, string value) => name + "=\"" + value + "\" " + name + "_DisplayArg=\"" + value + "\" ";

        /// <summary>
        /// "8MB" is read as 8388608; a fixed disk has BlockSize 0 and a data area of its full size.
        /// Convert with ConverttoVHDX writes flat.vhdx, not the flat.vhd named, and DeleteSource
        /// removes the child. "32 MB" is 33554432, and the fixed disk's data area grows with it.
        /// Reparenting with IgnoreIDMismatch takes the new parent's identifier. A mount is appended
        /// after slack.vhdx's entry.
        /// </summary>
        [Theory]
        [InlineData("CreateNewVHD", "VHDPath|%D%/new.vhd", "VHDType=\"Fixed\" SizeBytes=\"8MB\" SizeBytes_DisplayArg=\"8MB\"",
            "disks/new.vhd|{\"VhdFormat\":\"VHD\",\"VhdType\":\"Fixed\",\"Size\":8388608,\"BlockSize\":0,\"LogicalSectorSize\":512,\"PhysicalSectorSize\":512", "disks/new.vhd|@8388608")]
        [InlineData("ConvertVHDToNewVHDFile", "VHDPath|%D%/child.avhdx", "NewVHDPath=\"%D%/flat.vhd\" NewVHDPath_DisplayArg=\"flat\" ConverttoVHDX=\"True\" VHDType=\"Dynamic\" DeleteSource=\"True\"",
            "disks/flat.vhdx|\"VhdFormat\":\"VHDX\",\"VhdType\":\"Dynamic\",\"Size\":1073741824,\"BlockSize\":33554432", "disks/flat.vhdx|\"UsedBytes\":6291456",
            "disks/flat.vhdx|@6291456", "disks/flat.vhd|", "disks/child.avhdx|")]
        [InlineData("MergeTwoVHDs", "VHDPath1|%D%/child.avhdx", "VHDPath2AndDestination=\"%D%/base.vhdx\" VHDPath2AndDestination_DisplayArg=\"base\"",
            "disks/base.vhdx|\"UsedBytes\":6291456", "disks/base.vhdx|@6291456", "disks/child.avhdx|")]
        [InlineData("ResizeVHD", "VHDPath|%D%/web01.vhd", "NewSize=\"32 MB\" NewSize_DisplayArg=\"32 MB\"", "disks/web01.vhd|\"Size\":33554432", "disks/web01.vhd|@33554432")]
        [InlineData("OptimizeVHD", "VHDPath|%D%/slack.vhdx", "OptimizeMode=\"Full\"", "disks/slack.vhdx|@1048576", "disks/slack.vhdx|\"UsedBytes\":1048576")]
        [InlineData("SetVHDProperties", "VHDPath|%D%/child.avhdx", "ParentPath=\"%D%/copy.vhdx\" ParentPath_DisplayArg=\"copy\" IgnoreIDMismatch=\"True\" PhysicalSectorSizeBytes=\"512\"",
            "disks/child.avhdx|\"PhysicalSectorSize\":512", "disks/child.avhdx|\"ParentPath\":\"%D%/copy.vhdx\",\"ParentIdentifier\":\"" + CopyId + "\"")]
        [InlineData("MountVHDtoHost", "VHDPath|%D%/base.vhdx", "ReadOnly=\"True\" NoDriveLetter=\"True\"",
            H + "host.json|{\"Path\":\"%D%/base.vhdx\",\"DiskNumber\":", H + "host.json|\"ReadOnly\":true,\"NoDriveLetter\":true}]")]
        [InlineData("DismountVHDFromHost", "VHDPath|%D%/slack.vhdx", "", H + "host.json|\"MountedDisks\":[]")]
        [InlineData("TestVHDforErrors", "VHDPath|%D%/broken.avhdx", "", "|PassedTest: False\n   Result: 0\n")]
        [InlineData("GetVHDInformation", "VHDPath|%D%/child.avhdx", "",
            "|VhdFormat: VHDX\n   VhdType: Differencing\n   FileSize: ", "|DiskSize: 1073741824\n   MinimumSize: 3145728\n   LogicalSectorSize: 512\n   PhysicalSectorSize: 4096\n"
            + "   BlockSize: 2097152\n   ParentPath: %D%/base.vhdx\n   FragmentationPercentage: 0\n   Attached: False\n")]
        [InlineData("GetVHDInformation", "VHDPath|%D%/big.vhdx", "", "|DiskSize: 4294967296\n   MinimumSize: 3221225472\n")]
        public void DiskStep(string activity, string path, string inputs, params string[] checks)
        {
            // The path column is "input|value", so a disk input gets its display text through In
            // like the others.
            string[] p = path.Split('|');
            RunSteps(Step(activity, In(p[0], p[1]) + inputs), checks);
        }

        /// <summary>
        /// SCSI 0:0 holds db01.vhdx, so an added SCSI disk takes location 1. Moving a drive keeps
        /// its path and pool. Removing a drive keeps its disk file, which the size checks show.
        /// </summary>
        [Theory]
        [InlineData("AddVHDToVM", "ControllerType=\"SCSI\" FILEPATH=\"%D%/base.vhdx\" FILEPATH_DisplayArg=\"base\" ResourcePoolName=\"Gold\"",
            VmDb + "{\"ControllerType\":\"SCSI\",\"ControllerNumber\":0,\"ControllerLocation\":1,\"Path\":\"%D%/base.vhdx\",\"PoolName\":\"Gold\"}")]
        [InlineData("AddPassThroughHardDiskToVMAsVHD", "ControllerType=\"IDE\" ControllerNumber=\"1\" ControllerNumber_DisplayArg=\"1\" Disknumber=\"7\" Disknumber_DisplayArg=\"7\"",
            VmDb + "{\"ControllerType\":\"IDE\",\"ControllerNumber\":1,\"ControllerLocation\":1,\"Path\":\"\",\"DiskNumber\":7}")]
        [InlineData("ModifyVMHardDisk", "ControllerType=\"SCSI\" ControllerNumber=\"0\" ControllerNumber_DisplayArg=\"0\" ControllerLocation=\"0\" ControllerLocation_DisplayArg=\"0\""
            + " TOControllerType=\"IDE\" TOControllerNumber=\"0\" TOControllerNumber_DisplayArg=\"0\" TOControllerLocation=\"1\" TOControllerLocation_DisplayArg=\"1\"",
            VmDb + "{\"ControllerType\":\"IDE\",\"ControllerNumber\":0,\"ControllerLocation\":1,\"Path\":\"%D%/db01.vhdx\",\"PoolName\":\"Gold\"}")]
        [InlineData("RemoveHardDiskFromVM", "ControllerType=\"SCSI\" ControllerNumber=\"0\" ControllerNumber_DisplayArg=\"0\" ControllerLocation=\"0\" ControllerLocation_DisplayArg=\"0\"",
            VmDb + "\"HardDrives\":[{\"ControllerType\":\"IDE\",\"ControllerNumber\":0,\"ControllerLocation\":0,\"Path\":\"%D%/logs.vhdx\"}]", "disks/db01.vhdx|\"Size\":2147483648")]
        [InlineData("RemoveAllVMHardDisks", "", VmDb + "\"HardDrives\":[]", "disks/logs.vhdx|\"Size\":536870912")]
        [InlineData("GetHardDiskInformation", "ControllerType=\"SCSI\"",
            "|VMHDD: HardDiskDrive (VMName = 'db01', ControllerType = 'SCSI', ControllerNumber = '0', ControllerLocation = '0', Path = '%D%/db01.vhdx')\n   VMHDDROWCOUNT: 1\n")]
        [InlineData("ListInformationforallVHDS", "",
            "|VHD: VirtualHardDisk (Path = '%D%/db01.vhdx', VhdType = 'Dynamic', Size = '2147483648'), VirtualHardDisk (Path = '%D%/logs.vhdx', VhdType = 'Dynamic', Size = '536870912')\n   VHDCount: 2\n")]
        public void DriveStep(string activity, string inputs, params string[] checks)
        {
            // Every drive step targets db01.
            RunSteps(Step(activity, In("VMName", "db01") + inputs), checks);
        }

        /// <summary>
        /// Making Lab private sets AllowManagementOS false. A rename moves the switch file, keeps
        /// its Id, and web01's adapter follows the new name. A switch joins a pool by Id, appended
        /// after the seeded one.
        /// </summary>
        [Theory]
        [InlineData("<p:GetSwitches TypeName=\"GetSwitches\" Type=\"Internal\" />", "|Switches: VMSwitch (Name = 'Lab', SwitchType = 'Internal')\n")]
        [InlineData("<p:ModifySwitch TypeName=\"ModifySwitch\" Name=\"Lab\" Name_DisplayArg=\"Lab\" Type=\"Private\" DefaultFlowMinBandwidthWeight=\"50\" DefaultFlowMinBandwidthWeight_DisplayArg=\"50\" />",
            H + "switches/Lab.json|\"SwitchType\":\"Private\"", H + "switches/Lab.json|\"AllowManagementOS\":false", H + "switches/Lab.json|\"DefaultFlowMinimumBandwidthWeight\":50")]
        [InlineData("<p:RenameSwitch TypeName=\"RenameSwitch\" Name=\"External\" Name_DisplayArg=\"External\" NewName=\"WAN\" NewName_DisplayArg=\"WAN\" />",
            H + "switches/WAN.json|\"Name\":\"WAN\",\"Id\":\"" + Ext + "\"", H + "switches/External.json|", VmWeb + "\"SwitchName\":\"WAN\"")]
        [InlineData("<p:GetVirtualSwitchExtensions TypeName=\"GetVirtualSwitchExtensions\" SwitchName=\"Lab\" SwitchName_DisplayArg=\"Lab\" />",
            "|SwitchExtensions: VMSwitchExtension (Name = 'Microsoft Windows Filtering Platform', Enabled = 'True'), VMSwitchExtension (Name = 'Microsoft NDIS Capture', Enabled = 'True')\n"
            + "   SwitchExtensionsRowCount: 2\n")]
        [InlineData("<p:ResourcePoolAddSwitch TypeName=\"ResourcePoolAddSwitch\" SwitchName=\"Lab\" SwitchName_DisplayArg=\"Lab\" ResourcePoolName=\"Net\" ResourcePoolName_DisplayArg=\"Net\" />",
            H + "resourcepools/Ethernet/Net.json|\"VMSwitches\":[\"" + Ext + "\",\"" + LabId + "\"]")]
        [InlineData("<p:ResourcePoolRemoveSwitch TypeName=\"ResourcePoolRemoveSwitch\" SwitchName=\"External\" SwitchName_DisplayArg=\"External\" ResourcePoolName=\"Net\" ResourcePoolName_DisplayArg=\"Net\" />",
            H + "resourcepools/Ethernet/Net.json|\"VMSwitches\":[]")]
        public void SwitchStep(string step, params string[] checks)
        {
            RunSteps(step, checks);
        }

        /// <summary>An external switch on this machine's first network adapter.</summary>
        [Fact]
        public void NewSwitchIsBoundToANetworkAdapterOfThisMachine()
        {
            // Needs a non-loopback adapter; First throws when there is none. The description is
            // looked up again by the same name for the expected text.
            string nic = NetworkInterface.GetAllNetworkInterfaces().First(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback).Name;
            RunSteps(Step("NewSwitch", In("Name", "Uplink") + In("NetAdapterName", nic) + "AllowManagementOS=\"False\" " + In("MinimumBandwidthMode", "Absolute") + "Notes=\"uplink\""),
                H + "switches/Uplink.json|\"Name\":\"Uplink\"", H + "switches/Uplink.json|\"SwitchType\":\"External\",\"NetAdapterInterfaceDescription\":\""
                    + NetworkInterface.GetAllNetworkInterfaces().First(n => n.Name == nic).Description + "\",\"NetAdapterName\":\"" + nic + "\",\"AllowManagementOS\":false,\"Notes\":\"uplink\",\"BandwidthReservationMode\":\"Absolute\"");
        }

        /// <summary>
        /// Renaming Gold moves its file, and Bronze's parent and db01's drive pool follow the new
        /// name. Enabling metering stamps the current time, so only its leading "20" is checked.
        /// Reset keeps metering on but replaces the seeded start time. PathList is split at ; with
        /// the spaces dropped.
        /// </summary>
        [Theory]
        [InlineData("AddResourcePool", "Fast", "ResourcePoolType=\"Processor\" ParentName=\"Cpu\" ParentName_DisplayArg=\"Cpu\"", "Processor/Fast.json|\"Name\":\"Fast\",\"ResourcePoolType\":\"Processor\",\"ParentName\":\"Cpu\"")]
        [InlineData("AddStorageResourcePool", "Silver", "ResourcePoolType=\"VHD\" PathList=\"%F%/pool1; %F%/pool2\" PathList_DisplayArg=\"pools\" ParentName=\"Gold\" ParentName_DisplayArg=\"Gold\"",
            "VHD/Silver.json|\"ParentName\":\"Gold\",\"Paths\":[\"%F%/pool1\",\"%F%/pool2\"]")]
        [InlineData("ModifyResourcePool", "Gold", "ResourcePoolType=\"VHD\" NewResourcePoolName=\"Platinum\" NewResourcePoolName_DisplayArg=\"Platinum\"",
            "VHD/Platinum.json|\"Name\":\"Platinum\"", "VHD/Gold.json|", "VHD/Bronze.json|\"ParentName\":\"Platinum\"", "vms/" + Db + ".json|\"PoolName\":\"Platinum\"")]
        [InlineData("RemoveResourcePool", "Net", "ResourcePoolType=\"Ethernet\"", "Ethernet/Net.json|")]
        [InlineData("EnableResourcePoolMetering", "Gold", "ResourcePoolType=\"VHD\"", "VHD/Gold.json|\"ResourceMeteringEnabled\":true,\"MeteringStartTime\":\"20")]
        [InlineData("DisableResourcePoolMetering", "Cpu", "ResourcePoolType=\"Processor\"", "Processor/Cpu.json|\"ResourceMeteringEnabled\":false,\"MeteringStartTime\":null")]
        [InlineData("ResetResourcePoolMetering", "Cpu", "ResourcePoolType=\"Processor\"", "Processor/Cpu.json|\"ResourceMeteringEnabled\":true", "Processor/Cpu.json|!\"2024-01-01")]
        public void ResourcePoolStep(string activity, string pool, string inputs, params string[] checks)
        {
            // Checks starting vms/ refer to the host folder; all others to resourcepools/.
            RunSteps(Step(activity, In("ResourcePoolName", pool) + inputs), checks.Select(c => (c.StartsWith("vms/") ? H : H + "resourcepools/") + c).ToArray());
        }

        /// <summary>
        /// The list is expected ordered by pool type, then name. Net has no ParentName seeded, yet
        /// Primordial is expected. Cpu's figures come from web01, its one VM: a startup memory of
        /// 2147483648 bytes is 2048 MB, and web01.vhd's 16777216 bytes are 16 MB of disk
        /// allocation.
        /// </summary>
        [Theory]
        [InlineData("<p:ListResourcePoolInformation TypeName=\"ListResourcePoolInformation\" />",
            "|ResourcePool: VMResourcePool (Name = 'Net', ResourcePoolType = 'Ethernet'), VMResourcePool (Name = 'Cpu', ResourcePoolType = 'Processor'), "
            + "VMResourcePool (Name = 'Bronze', ResourcePoolType = 'VHD'), VMResourcePool (Name = 'Gold', ResourcePoolType = 'VHD')\n   ResourcePoolRowCount: 4\n")]
        [InlineData("<p:GetResourcePoolInformation TypeName=\"GetResourcePoolInformation\" ResourcePoolName=\"Net\" ResourcePoolName_DisplayArg=\"Net\" ResourceType=\"Ethernet\" />",
            "|VMSwitches: VMSwitch (Name = 'External', SwitchType = 'External')\n   Name: Net\n   ResourcePoolType: Ethernet\n   ParentName: Primordial\n   ResourceMeteringEnabled: False\n")]
        [InlineData("<p:GetResourcePoolMeteringStatistics TypeName=\"GetResourcePoolMeteringStatistics\" ResourcePoolName=\"Cpu\" ResourcePoolName_DisplayArg=\"Cpu\" ResourcePoolType=\"Processor\" />",
            "|AverageProcessorUsage: 0\n   AverageMemoryUsage: 2048\n   MinimumMemoryUsage: 2048\n   MaximumMemoryUsage: 2048\n   TotalDiskAllocation: 16\n")]
        public void ResourcePoolInformationStep(string step, params string[] checks)
        {
            RunSteps(step, checks);
        }

        /// <summary>
        /// A disk created by one step is attached to a VM, resized, read, tested and detached by the
        /// next; the size read (an Int64 output) makes a second disk as large.
        /// </summary>
        [Fact]
        public void ADiskLivesThroughAPolicy()
        {
            // life.avhdx is attached at SCSI 0:1, since 0:0 is taken, which is why it is removed
            // at location 1. ResizeVHD sets 2147483648, GetVHDInformation binds it to Size, and
            // twin.vhdx is made as large from it. Made from base.vhdx, life carries BaseId as its
            // parent identifier and so passes the error test that broken.avhdx fails.
            RunPolicy("<Variable x:TypeArguments=\"x:Int64\" Name=\"Size\" />",
                Step("CreateNewVHD", In("VHDPath", "%D%/life.avhdx") + "VHDType=\"Differencing\" " + In("ParentPath", "%D%/base.vhdx"))
                + Step("AddVHDToVM", In("VMName", "db01") + "ControllerType=\"SCSI\" " + In("FILEPATH", "%D%/life.avhdx"))
                + Step("ResizeVHD", In("VHDPath", "%D%/life.avhdx") + In("NewSize", "2147483648"))
                + Step("GetVHDInformation", In("VHDPath", "%D%/life.avhdx") + "DiskSize=\"[Size]\"")
                + Step("CreateNewVHD", In("VHDPath", "%D%/twin.vhdx") + "VHDType=\"Dynamic\" SizeBytes=\"[Size]\"")
                + Step("TestVHDforErrors", In("VHDPath", "%D%/life.avhdx"))
                + Step("RemoveHardDiskFromVM", In("VMName", "db01") + "ControllerType=\"SCSI\" " + In("ControllerNumber", "0") + In("ControllerLocation", "1")),
                "|VhdType: Differencing\n", "|DiskSize: 2147483648\n", "|ParentPath: %D%/base.vhdx\n", "|PassedTest: True\n",
                "disks/life.avhdx|\"Size\":2147483648", "disks/twin.vhdx|\"VhdType\":\"Dynamic\",\"Size\":2147483648", "disks/life.avhdx|\"ParentIdentifier\":\"" + BaseId + "\"", VmDb + "!life.avhdx");
        }

        [Fact]
        public void AttachingADiskFileThatDoesNotExistFails()
        {
            // Runs the policy itself, since RunPolicy asserts success.
            string folder = Seed();
            var (exit, output) = PolicyRunner.Run(PolicyRunner.Write(folder, "", Step("AddVHDToVM", In("VMName", "db01") + "ControllerType=\"SCSI\" " + In("FILEPATH", folder + "/disks/none.vhdx"))));

            Assert.Equal(1, exit);
            Assert.Contains("Add VHD To VM = Failed", output);
            // The path is written unfilled, exactly as passed to the step, so the message text
            // matches.
            Assert.Contains("The system cannot find the file specified: '" + folder + "/disks/none.vhdx'.", output);
        }
    }
}
