# State layer of the Hyper-V stand-in: where the hosts, their virtual machines, switches and
# resource pools are kept, and the helpers every cmdlet file uses. The VMM stand-in
# (virtualmachinemanager) dot-sources this file too and works on the same records.
#
# Layout under <state>/hyperv/, where <state> is $env:PEE_STANDIN_STATE (default: pee-standin in
# the system temp folder):
#   hosts/<Host>/host.json                   the host's settings (Get-/Set-VMHost; Get-HVHost lists
#                                            the fields and their defaults). The folder of the local
#                                            host (this machine's name) is made on first use; another
#                                            host exists when its folder does.
#   hosts/<Host>/vms/<VMId>.json             one file per virtual machine of the host (below)
#   hosts/<Host>/switches/<Name>.json        virtual switches: { Name, Id, SwitchType (External|
#                                            Internal|Private), NetAdapterInterfaceDescription,
#                                            AllowManagementOS, Notes }
#   hosts/<Host>/resourcepools/<Type>/<Name>.json  resource pools: { Name, ResourcePoolType,
#                                            ParentName, Paths: [ storage paths ] }
#   hosts/<Host>/Hyper-V/                    the host's default folders for VMs and virtual disks
# A VM file (missing fields take the defaults New-VM gives, see Complete-HVVM; sizes in bytes):
#   { Id, Name, State (Off|Running|Paused|Saved), CreationTime, LastStartTime, Generation, Version,
#     Path, ConfigurationLocation, SnapshotFileLocation, SmartPagingFilePath, ParentSnapshotId,
#     Notes, AutomaticStartAction, AutomaticStopAction, AutomaticStartDelay,
#     Processor: { Count, Maximum, Reserve, RelativeWeight, MaximumCountPerNumaNode,
#                  MaximumCountPerNumaSocket, CompatibilityForMigrationEnabled,
#                  CompatibilityForOlderOperatingSystemsEnabled, ResourcePoolName },
#     Memory: { Startup, Minimum, Maximum, DynamicMemoryEnabled },
#     Bios: { NumLockEnabled, StartupOrder: [ CD, IDE, LegacyNetworkAdapter, Floppy ] },
#     ScsiControllers: [ { ControllerNumber } ],
#     DvdDrives:  [ { ControllerType, ControllerNumber, ControllerLocation, Path } ],
#     HardDrives: [ { ControllerType, ControllerNumber, ControllerLocation, Path } ],
#     NetworkAdapters: [ { Id, Name, IsLegacy, SwitchName, MacAddress, DynamicMacAddressEnabled,
#                          MacAddressSpoofing, AllowTeaming, VirtualSubnetId, VMQWeight, IOVWeight,
#                          BandwidthPercentage, PoolName } ],
#     ComPorts: [ { Number, Path } ],
#     IntegrationServices: [ { Name, Enabled } ],
#     ConnectAccess: [ { UserName } ],
#     Snapshots: [ { Id, Name, ParentSnapshotId, CreationTime, State, SnapshotType, Notes,
#                    SizeOfSystemFiles, Config } ] }
# Config holds the VM's settings when the snapshot was taken (the fields of $HVConfigFields).
# A part that needs more (disk details, replication) adds its own fields to these records: every
# cmdlet keeps the fields it does not know. A virtual disk file is made by New-HVDiskFile.
# Helpers for the cmdlet files: Get-HVHost/Save-HVHost (host settings), Get-HVRecords/
# Save-HVRecord (records of one kind of a host), Get-HVVMs/Find-HVVM/Save-HVVM, Find-HVSwitch,
# Find-HVResourcePool, Assert-HVVMState, Assert-HVSlotFree, Add-HVSnapshot, New-HVDiskFile,
# Move-HVDiskFiles, New-HVObject (what a cmdlet returns) and the ConvertTo-HV*Object functions.
# Errors are thrown with the wording of the real cmdlets where it is known.

$script:HVConfigFields = 'Notes', 'AutomaticStartAction', 'AutomaticStopAction', 'AutomaticStartDelay', 'Processor',
    'Memory', 'Bios', 'ScsiControllers', 'DvdDrives', 'HardDrives', 'NetworkAdapters', 'ComPorts', 'IntegrationServices'

function Get-HVFolder([string]$Path) {
    $root = $env:PEE_STANDIN_STATE
    if ([string]::IsNullOrEmpty($root)) { $root = Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }
    $folder = Join-Path (Join-Path $root 'hyperv') $Path
    if (-not (Test-Path -LiteralPath $folder)) { New-Item -ItemType Directory -Path $folder -Force | Out-Null }
    $folder
}

function Test-HVLocalName([string]$Name) {
    [string]::IsNullOrEmpty($Name) -or @('.', 'localhost', '127.0.0.1', '::1', [Environment]::MachineName) -contains $Name
}

# The folder of the host ComputerName (this machine when empty or a local name).
function Resolve-HVHost([string]$ComputerName) {
    if (Test-HVLocalName $ComputerName) { $ComputerName = [Environment]::MachineName }
    $hosts = Get-HVFolder 'hosts'
    $dir = Get-ChildItem -LiteralPath $hosts -Directory | Where-Object { $_.Name -eq $ComputerName } | Select-Object -First 1
    if ($dir) { return $dir.FullName }
    if ($ComputerName -ne [Environment]::MachineName) {
        throw "Hyper-V was unable to find a virtual machine management service on computer '$ComputerName'."
    }
    (New-Item -ItemType Directory -Path (Join-Path $hosts $ComputerName)).FullName
}

function Get-HVHostNames { Resolve-HVHost | Out-Null; (Get-ChildItem -LiteralPath (Get-HVFolder 'hosts') -Directory).Name }

# Adds to Record each field of Defaults it lacks; nested dictionaries fill nested objects.
function Merge-HVDefaults($Record, $Defaults) {
    foreach ($key in $Defaults.Keys) {
        $value = $Defaults[$key]
        if ($null -eq $Record.PSObject.Properties[$key]) {
            if ($value -is [System.Collections.IDictionary]) { $value = [PSCustomObject]$value }
            $Record | Add-Member -NotePropertyName $key -NotePropertyValue $value
        } elseif ($value -is [System.Collections.IDictionary] -and $null -ne $Record.$key) {
            Merge-HVDefaults $Record.$key $value | Out-Null
        }
    }
    $Record
}

# The host's settings; for the local host, this machine's processors, memory and SR-IOV support.
function Get-HVHost([string]$ComputerName) {
    $folder = Resolve-HVHost $ComputerName
    $file = Join-Path $folder 'host.json'
    $record = if (Test-Path -LiteralPath $file) { Get-Content -LiteralPath $file -Raw | ConvertFrom-Json } else { [PSCustomObject]@{} }
    $name = Split-Path $folder -Leaf
    $local = $name -eq [Environment]::MachineName
    $ip = [System.Net.NetworkInformation.NetworkInterface]::GetAllNetworkInterfaces().GetIPProperties().UnicastAddresses |
        Where-Object { $_.Address.AddressFamily -eq 'InterNetwork' -and -not [System.Net.IPAddress]::IsLoopback($_.Address) } | Select-Object -First 1
    $b = if ($ip) { $ip.Address.GetAddressBytes() } else { [byte[]](0, 0, 0, 0) }
    $net = [System.Net.NetworkInformation.IPGlobalProperties]::GetIPGlobalProperties()
    Merge-HVDefaults $record ([ordered]@{
        Name = $name
        FullyQualifiedDomainName = if ($local -and $net.DomainName) { $name + '.' + $net.DomainName } else { $name }
        VirtualMachinePath = Join-Path $folder 'Hyper-V'
        VirtualHardDiskPath = Join-Path (Join-Path $folder 'Hyper-V') 'Virtual Hard Disks'
        MacAddressMinimum = '00155D{0:X2}{1:X2}00' -f $b[2], $b[3]
        MacAddressMaximum = '00155D{0:X2}{1:X2}FF' -f $b[2], $b[3]
        FibreChannelWwnn = 'C003FF0000FFFF00'
        FibreChannelWwpnMinimum = 'C003FF{0:X2}{1:X2}{2:X2}0000' -f $b[1], $b[2], $b[3]
        FibreChannelWwpnMaximum = 'C003FF{0:X2}{1:X2}{2:X2}FFFF' -f $b[1], $b[2], $b[3]
        MaximumStorageMigrations = 2
        MaximumVirtualMachineMigrations = 2
        VirtualMachineMigrationEnabled = $false
        VirtualMachineMigrationAuthenticationType = 'CredSSP'
        UseAnyNetworkForMigration = $false
        NumaSpanningEnabled = $true
        ResourceMeteringSaveInterval = '01:00:00'
        LogicalProcessorCount = 1
        MemoryCapacity = 0
        IovSupport = $false
        IovSupportReasons = @('No network adapter of this host supports SR-IOV.')
    }) | Add-Member -NotePropertyName StateFile -NotePropertyValue $file
    if ($local) {
        $record.LogicalProcessorCount = [Environment]::ProcessorCount
        $record.MemoryCapacity = [GC]::GetGCMemoryInfo().TotalAvailableMemoryBytes
        $sriov = @(Get-ChildItem -Path '/sys/class/net/*/device/sriov_totalvfs' -ErrorAction SilentlyContinue | Where-Object { [int](Get-Content -LiteralPath $_.FullName) -gt 0 })
        $record.IovSupport = $sriov.Count -gt 0
        $record.IovSupportReasons = @($record.IovSupportReasons | Where-Object { -not $sriov.Count })
    }
    $record
}

function Save-HVHost($HostRecord) {
    $exclude = if ($HostRecord.Name -eq [Environment]::MachineName) { 'StateFile', 'LogicalProcessorCount', 'MemoryCapacity', 'IovSupport', 'IovSupportReasons' } else { 'StateFile' }
    $HostRecord | Select-Object -Property * -ExcludeProperty $exclude | ConvertTo-Json -Depth 5 | Set-Content -LiteralPath $HostRecord.StateFile
}

# Records of one kind (vms, switches, resourcepools/<Type>) of the host, each with its StateFile
# and ComputerName (neither is saved).
function Get-HVRecords([string]$Kind, [string]$ComputerName) {
    $hostFolder = Resolve-HVHost $ComputerName
    $folder = Join-Path $hostFolder $Kind
    if (-not (Test-Path -LiteralPath $folder)) { return }
    foreach ($file in Get-ChildItem -LiteralPath $folder -Filter '*.json' -File) {
        $record = Get-Content -LiteralPath $file.FullName -Raw | ConvertFrom-Json
        $record | Add-Member -NotePropertyName StateFile -NotePropertyValue $file.FullName -Force
        $record | Add-Member -NotePropertyName ComputerName -NotePropertyValue (Split-Path $hostFolder -Leaf) -Force
        $record
    }
}

function Save-HVRecord($Record, [string]$Kind, [string]$FileName, [string]$ComputerName) {
    if (-not $Record.StateFile) {
        $folder = Join-Path (Resolve-HVHost $ComputerName) $Kind
        if (-not (Test-Path -LiteralPath $folder)) { New-Item -ItemType Directory -Path $folder -Force | Out-Null }
        $Record | Add-Member -NotePropertyName StateFile -NotePropertyValue (Join-Path $folder ($FileName + '.json')) -Force
    }
    $Record | Select-Object -Property * -ExcludeProperty StateFile, ComputerName | ConvertTo-Json -Depth 12 | Set-Content -LiteralPath $Record.StateFile
}

function Get-HVVMs([string]$ComputerName) {
    foreach ($vm in Get-HVRecords 'vms' $ComputerName) { Complete-HVVM $vm }
}

# The VMs of the host named Name (wildcards allowed); a plain name that matches none is an error.
function Find-HVVM([string[]]$Name, [string]$ComputerName) {
    $all = @(Get-HVVMs $ComputerName)
    foreach ($n in $Name) {
        $found = @($all | Where-Object { $_.Name -like $n })
        if (-not $found.Count -and -not [WildcardPattern]::ContainsWildcardCharacters($n)) {
            throw "Hyper-V was unable to find a virtual machine with name `"$n`"."
        }
        $found
    }
}

function Save-HVVM($VM, [string]$ComputerName) { Save-HVRecord $VM 'vms' $VM.Id $ComputerName }

function Find-HVSwitch([string]$Name, [string]$ComputerName) {
    $switch = Get-HVRecords 'switches' $ComputerName | Where-Object { $_.Name -eq $Name } | Select-Object -First 1
    if (-not $switch) { throw "Hyper-V was unable to find a virtual switch with name `"$Name`"." }
    $switch
}

$script:HVPoolTypes = 'Ethernet', 'Memory', 'Processor', 'VHD', 'ISO', 'VFD', 'FibreChannelPort', 'FibreChannelConnection', 'PciExpress'

# The resource pool Name of type Type (one of $HVPoolTypes, in any case).
function Find-HVResourcePool([string]$Name, [string]$Type, [string]$ComputerName) {
    $kind = $script:HVPoolTypes | Where-Object { $_ -eq $Type }
    $pool = if ($kind) { Get-HVRecords ('resourcepools/' + $kind) $ComputerName | Where-Object { $_.Name -eq $Name } | Select-Object -First 1 }
    if (-not $pool) { throw "Hyper-V was unable to find a resource pool with name `"$Name`" and type `"$Type`"." }
    $pool
}

function Copy-HVObject($Value) { if ($null -eq $Value) { $null } else { ConvertTo-Json -InputObject $Value -Depth 10 | ConvertFrom-Json -NoEnumerate } }

# Fills the fields a VM record lacks with the settings New-VM gives a generation 1 VM.
function Complete-HVVM($VM) {
    $path = if ($VM.Path) { $VM.Path } else { (Get-HVHost $VM.ComputerName).VirtualMachinePath }
    Merge-HVDefaults $VM ([ordered]@{
        Id = [guid]::NewGuid().ToString(); State = 'Off'; CreationTime = Get-Date; LastStartTime = $null
        Generation = 1; Version = '5.0'; Path = $path; ConfigurationLocation = $path; SnapshotFileLocation = $path
        SmartPagingFilePath = $path; ParentSnapshotId = $null; Notes = ''
        AutomaticStartAction = 'StartIfRunning'; AutomaticStopAction = 'Save'; AutomaticStartDelay = 0
        Processor = [ordered]@{ Count = 1; Maximum = 100; Reserve = 0; RelativeWeight = 100
            MaximumCountPerNumaNode = [Environment]::ProcessorCount; MaximumCountPerNumaSocket = 1
            CompatibilityForMigrationEnabled = $false; CompatibilityForOlderOperatingSystemsEnabled = $false; ResourcePoolName = 'Primordial' }
        Memory = [ordered]@{ Startup = 512MB; Minimum = 512MB; Maximum = 1TB; DynamicMemoryEnabled = $false }
        Bios = [ordered]@{ NumLockEnabled = $false; StartupOrder = @('CD', 'IDE', 'LegacyNetworkAdapter', 'Floppy') }
        ScsiControllers = @(); HardDrives = @()
        DvdDrives = @([PSCustomObject]@{ ControllerType = 'IDE'; ControllerNumber = 1; ControllerLocation = 0; Path = '' })
        NetworkAdapters = @([PSCustomObject]@{ Name = 'Network Adapter' })
        ComPorts = @([PSCustomObject]@{ Number = 1; Path = '' }, [PSCustomObject]@{ Number = 2; Path = '' })
        IntegrationServices = @('Time Synchronization', 'Heartbeat', 'Key-Value Pair Exchange', 'Shutdown', 'VSS', 'Guest Service Interface' |
            ForEach-Object { [PSCustomObject]@{ Name = $_; Enabled = $_ -ne 'Guest Service Interface' } })
        ConnectAccess = @(); Snapshots = @()
    }) | Out-Null
    foreach ($nic in $VM.NetworkAdapters) {
        Merge-HVDefaults $nic ([ordered]@{ Id = 'Microsoft:' + $VM.Id + '\' + [guid]::NewGuid().ToString().ToUpper(); IsLegacy = $false
            SwitchName = ''; MacAddress = '000000000000'; DynamicMacAddressEnabled = $true; MacAddressSpoofing = 'Off'; AllowTeaming = 'Off'
            VirtualSubnetId = 0; VMQWeight = 100; IOVWeight = 0; BandwidthPercentage = 0; PoolName = '' }) | Out-Null
    }
    foreach ($drive in @($VM.DvdDrives) + @($VM.HardDrives)) {
        Merge-HVDefaults $drive ([ordered]@{ ControllerType = 'IDE'; ControllerNumber = 0; ControllerLocation = 0; Path = '' }) | Out-Null
    }
    foreach ($snapshot in $VM.Snapshots) {
        Merge-HVDefaults $snapshot ([ordered]@{ Id = [guid]::NewGuid().ToString(); ParentSnapshotId = $null; CreationTime = $VM.CreationTime
            State = 'Off'; SnapshotType = 'Standard'; Notes = ''; SizeOfSystemFiles = 0; Config = $null }) | Out-Null
    }
    $VM
}

# Throws unless the VM is in one of the states given.
function Assert-HVVMState($VM, [string[]]$State) {
    if ($State -notcontains $VM.State) {
        throw "'$($VM.Name)' failed to change state. The operation cannot be performed while the virtual machine is in its current state ($($VM.State))."
    }
}

# Throws unless the controller slot of the VM holds no drive (IDE: controllers 0-1, locations 0-1;
# SCSI: the VM's controllers, locations 0-63).
function Assert-HVSlotFree($VM, [string]$ControllerType, [int]$ControllerNumber, [int]$ControllerLocation) {
    $valid = if ($ControllerType -eq 'IDE') { $ControllerNumber -in 0, 1 -and $ControllerLocation -in 0, 1 }
        else { @($VM.ScsiControllers.ControllerNumber) -contains $ControllerNumber -and $ControllerLocation -in 0..63 }
    if (-not $valid) { throw "The virtual machine '$($VM.Name)' has no $ControllerType controller slot $ControllerNumber`:$ControllerLocation." }
    $taken = @(@($VM.DvdDrives) + @($VM.HardDrives) | Where-Object { $_.ControllerType -eq $ControllerType -and
        $_.ControllerNumber -eq $ControllerNumber -and $_.ControllerLocation -eq $ControllerLocation })
    if ($taken.Count) { throw "The $ControllerType controller slot $ControllerNumber`:$ControllerLocation of '$($VM.Name)' is already in use." }
}

# Takes a snapshot of the VM: its settings now, as a child of its current snapshot.
function Add-HVSnapshot($VM, [string]$Name) {
    $config = [ordered]@{}
    foreach ($field in $script:HVConfigFields) { $config[$field] = Copy-HVObject $VM.$field }
    $snapshot = [PSCustomObject]@{ Id = [guid]::NewGuid().ToString(); Name = $Name; ParentSnapshotId = $VM.ParentSnapshotId
        CreationTime = Get-Date; State = $VM.State; SnapshotType = 'Standard'; Notes = $VM.Notes
        SizeOfSystemFiles = if ($VM.State -eq 'Off') { 0 } else { $VM.Memory.Startup }; Config = [PSCustomObject]$config }
    $VM.Snapshots = @($VM.Snapshots) + $snapshot
    $VM.ParentSnapshotId = $snapshot.Id
    $snapshot
}

# Makes a dynamic virtual hard disk file of SizeBytes (Storage.ps1 keeps the format).
function New-HVDiskFile([string]$Path, [long]$SizeBytes) {
    New-HVDisk $Path $SizeBytes 'Dynamic' | Out-Null
}

# Moves (or copies with Retain) the VM's disk files into Destination.
function Move-HVDiskFiles($VM, [string]$Destination, [bool]$Retain) {
    if (-not (Test-Path -LiteralPath $Destination)) { New-Item -ItemType Directory -Path $Destination -Force | Out-Null }
    foreach ($disk in $VM.HardDrives) {
        if (-not $disk.Path) { continue }   # a disk of the host passed through, no file
        if (-not (Test-Path -LiteralPath $disk.Path)) { throw "The system cannot find the file specified: '$($disk.Path)'." }
        $target = Join-Path $Destination (Split-Path $disk.Path -Leaf)
        if ($target -eq $disk.Path) { continue }
        Copy-Item -LiteralPath $disk.Path -Destination $target -Force
        if (-not $Retain) { Remove-Item -LiteralPath $disk.Path -Force }
        $disk.Path = $target
    }
}

# What the cmdlets return reads as its type name and key properties, e.g. VMSnapshot (Name =
# 'Before update', VMName = 'web01'), also when the engine formats it outside PowerShell (a class
# method runs there, a script method would not).
class HVObject { hidden [string]$Text; [string] ToString() { return $this.Text } }

# An object of the type Namespace.TypeName with these properties, read as the Key ones.
function New-HVObject([string]$TypeName, $Properties, [string[]]$Key, [string]$Namespace = 'Microsoft.HyperV.PowerShell') {
    $text = $TypeName + ' (' + (($Key | ForEach-Object { $_ + " = '" + $Properties[$_] + "'" }) -join ', ') + ')'
    $object = [PSObject]::new([HVObject]@{ Text = $text })
    foreach ($name in $Properties.Keys) { $object.PSObject.Properties.Add([PSNoteProperty]::new($name, $Properties[$name])) }
    $object.PSObject.TypeNames.Insert(0, $Namespace + '.' + $TypeName)
    $object
}

function ConvertTo-HVDriveObject($VM, $Drive, [string]$TypeName) {
    $name = if ($TypeName -eq 'DvdDrive') { 'DVD Drive' } else { 'Hard Drive' }
    $properties = [ordered]@{ Name = $name; VMName = $VM.Name; VMId = $VM.Id; ComputerName = $VM.ComputerName
        ControllerType = $Drive.ControllerType; ControllerNumber = $Drive.ControllerNumber; ControllerLocation = $Drive.ControllerLocation; Path = $Drive.Path }
    if ($TypeName -eq 'DvdDrive') { $properties.DvdMediaType = if ($Drive.Path) { 'ISO' } else { 'None' } }
    New-HVObject $TypeName $properties 'VMName', 'ControllerType', 'ControllerNumber', 'ControllerLocation', 'Path'
}

function ConvertTo-HVVMObject($VM) {
    $parent = $VM.Snapshots | Where-Object { $_.Id -eq $VM.ParentSnapshotId }
    New-HVObject 'VirtualMachine' ([ordered]@{
        Name = $VM.Name; Id = $VM.Id; VMId = $VM.Id; VMName = $VM.Name; State = $VM.State; Status = 'Operating normally'
        ComputerName = $VM.ComputerName; Generation = $VM.Generation; Version = $VM.Version; Path = $VM.Path
        ConfigurationLocation = $VM.ConfigurationLocation; SnapshotFileLocation = $VM.SnapshotFileLocation
        SmartPagingFilePath = $VM.SmartPagingFilePath; Notes = $VM.Notes; ProcessorCount = $VM.Processor.Count
        MemoryStartup = $VM.Memory.Startup; MemoryMinimum = $VM.Memory.Minimum; MemoryMaximum = $VM.Memory.Maximum
        DynamicMemoryEnabled = $VM.Memory.DynamicMemoryEnabled; AutomaticStartAction = $VM.AutomaticStartAction
        AutomaticStopAction = $VM.AutomaticStopAction; AutomaticStartDelay = $VM.AutomaticStartDelay
        Uptime = if ($VM.State -eq 'Running' -and $VM.LastStartTime) { (Get-Date) - [datetime]$VM.LastStartTime } else { [timespan]::Zero }
        CreationTime = $VM.CreationTime; ParentSnapshotId = $VM.ParentSnapshotId; ParentSnapshotName = $parent.Name; IsClustered = $false
        HardDrives = @($VM.HardDrives | ForEach-Object { ConvertTo-HVDriveObject $VM $_ 'HardDiskDrive' })
        DVDDrives = @($VM.DvdDrives | ForEach-Object { ConvertTo-HVDriveObject $VM $_ 'DvdDrive' })
        NetworkAdapters = @($VM.NetworkAdapters.Name)
    }) 'Name', 'State'
}
