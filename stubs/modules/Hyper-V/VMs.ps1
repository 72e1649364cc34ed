# Stand-in for the Hyper-V virtual machine cmdlets: Get-VM, New-VM, Set-VM, Remove-VM, the state
# changes (Start-, Stop-, Save-, Suspend-, Resume-, Restart-VM, Remove-VMSavedState), Export-VM,
# Import-VM, Move-VM, Move-VMStorage, Grant- and Revoke-VMConnectAccess. A VM does not boot: its
# State changes as the cmdlets say. Export writes the VM's record to
# <Path>/<VMName>/Virtual Machines/<Id>.vmcx (JSON here) and copies its disk files to
# <Path>/<VMName>/Virtual Hard Disks/; Import-VM reads them back.

function Get-VM {
    [CmdletBinding()]
    param([Parameter(Position = 0)][string[]]$Name = '*', [string]$ComputerName)
    foreach ($vm in Find-HVVM $Name $ComputerName) { ConvertTo-HVVMObject $vm }
}

function New-VM {
    [CmdletBinding()]
    param(
        [Parameter(Mandatory = $true, Position = 0)][string]$Name,
        [long]$MemoryStartupBytes = 512MB,
        [ValidateSet('CD', 'Floppy', 'LegacyNetworkAdapter', 'IDE', 'NetworkAdapter', 'VHD')][string]$BootDevice,
        [string]$Path, [string]$SwitchName, [string]$NewVHDPath, [uint64]$NewVHDSizeBytes, [string]$VHDPath, [switch]$NoVHD,
        [string]$ComputerName
    )
    $hostRecord = Get-HVHost $ComputerName
    $vm = [PSCustomObject]@{ Id = [guid]::NewGuid().ToString(); Name = $Name; ComputerName = $hostRecord.Name
        Path = if ($Path) { Join-Path $Path $Name } else { $hostRecord.VirtualMachinePath } }
    Complete-HVVM $vm | Out-Null
    $vm.CreationTime = Get-Date
    $vm.Memory.Startup = $MemoryStartupBytes
    $vm.Memory.Minimum = [Math]::Min($MemoryStartupBytes, 512MB)
    if ($SwitchName) { $vm.NetworkAdapters[0].SwitchName = (Find-HVSwitch $SwitchName $hostRecord.Name).Name }
    if ($NewVHDPath) {
        if (-not [System.IO.Path]::IsPathRooted($NewVHDPath)) { $NewVHDPath = Join-Path $hostRecord.VirtualHardDiskPath $NewVHDPath }
        New-HVDiskFile $NewVHDPath $NewVHDSizeBytes
        $VHDPath = $NewVHDPath
    } elseif ($VHDPath -and -not (Test-Path -LiteralPath $VHDPath -PathType Leaf)) {
        throw "The system cannot find the file specified: '$VHDPath'."
    }
    if ($VHDPath -and -not $NoVHD) {
        $vm.HardDrives = @([PSCustomObject]@{ ControllerType = 'IDE'; ControllerNumber = 0; ControllerLocation = 0; Path = $VHDPath })
    }
    if ($BootDevice) {
        $device = @{ VHD = 'IDE'; NetworkAdapter = 'LegacyNetworkAdapter' }[$BootDevice]
        if (-not $device) { $device = $BootDevice }
        $vm.Bios.StartupOrder = @($device) + @($vm.Bios.StartupOrder | Where-Object { $_ -ne $device })
        if ($device -eq 'LegacyNetworkAdapter') { $vm.NetworkAdapters[0].IsLegacy = $true; $vm.NetworkAdapters[0].Name = 'Legacy Network Adapter' }
    }
    Save-HVVM $vm
    ConvertTo-HVVMObject $vm
}

function Set-VM {
    [CmdletBinding()]
    param(
        [Parameter(Mandatory = $true, Position = 0)][string[]]$Name, [string]$ComputerName, [string]$NewVMName,
        [ValidateSet('Nothing', 'StartIfRunning', 'Start')][string]$AutomaticStartAction,
        [ValidateSet('TurnOff', 'Save', 'ShutDown')][string]$AutomaticStopAction,
        [ValidateRange(0, 2147483647)][int]$AutomaticStartDelay,
        [switch]$DynamicMemory, [switch]$StaticMemory, [long]$MemoryMinimumBytes, [long]$MemoryMaximumBytes,
        [string]$Notes, [long]$ProcessorCount, [string]$SnapshotFileLocation, [string]$SmartPagingFilePath
    )
    foreach ($vm in Find-HVVM $Name $ComputerName) {
        if ($PSBoundParameters.ContainsKey('ProcessorCount')) { Set-HVProcessorCount $vm $ProcessorCount }
        if ($DynamicMemory -or $StaticMemory) { Assert-HVVMState $vm 'Off'; $vm.Memory.DynamicMemoryEnabled = $DynamicMemory.IsPresent }
        Set-HVMemory $vm $PSBoundParameters['MemoryMinimumBytes'] $PSBoundParameters['MemoryMaximumBytes']
        foreach ($key in 'AutomaticStartAction', 'AutomaticStopAction', 'AutomaticStartDelay', 'Notes', 'SnapshotFileLocation', 'SmartPagingFilePath') {
            if (-not $PSBoundParameters.ContainsKey($key)) { continue }
            if ($key -like '*Path' -or $key -like '*Location') {
                if (-not (Test-Path -LiteralPath $PSBoundParameters[$key] -PathType Container)) { throw "The system cannot find the path specified: '$($PSBoundParameters[$key])'." }
            }
            $vm.$key = $PSBoundParameters[$key]
        }
        if ($NewVMName) { $vm.Name = $NewVMName }
        Save-HVVM $vm
    }
}

function Remove-VM {
    [CmdletBinding(SupportsShouldProcess = $true, ConfirmImpact = 'High')]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$Name, [string]$ComputerName, [switch]$Force)
    foreach ($vm in Find-HVVM $Name $ComputerName) {
        if ($Force -or $PSCmdlet.ShouldProcess($vm.Name, 'Remove virtual machine')) { Remove-Item -LiteralPath $vm.StateFile -Force }
    }
}

# Gives the VM's network adapters that use dynamic MAC addresses an address from the host's range.
function Set-HVDynamicMacAddresses($VM) {
    $hostRecord = Get-HVHost $VM.ComputerName
    $used = @(Get-HVVMs $VM.ComputerName | ForEach-Object { $_.NetworkAdapters.MacAddress })
    $next = [Convert]::ToInt64($hostRecord.MacAddressMinimum, 16)
    foreach ($nic in $VM.NetworkAdapters | Where-Object { $_.DynamicMacAddressEnabled -and $_.MacAddress -eq '000000000000' }) {
        while ($used -contains $next.ToString('X12')) { $next++ }
        if ($next -gt [Convert]::ToInt64($hostRecord.MacAddressMaximum, 16)) { throw "The MAC address range of host '$($hostRecord.Name)' has no free address." }
        $nic.MacAddress = $next.ToString('X12')
        $used += $nic.MacAddress
    }
}

# Moves the VM from one of the states From to the state To; a VM already in To is left as it is
# with a warning (unless To is one of From, as for a restart).
function Set-HVVMState($VM, [string[]]$From, [string]$To) {
    if ($VM.State -eq $To -and $From -notcontains $To) { Write-Warning "The virtual machine '$($VM.Name)' is already in the specified state."; return }
    Assert-HVVMState $VM $From
    if ($To -eq 'Running') { Set-HVDynamicMacAddresses $VM; $VM.LastStartTime = Get-Date }
    $VM.State = $To
    Save-HVVM $VM
}

function Start-VM {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$Name, [string]$ComputerName)
    foreach ($vm in Find-HVVM $Name $ComputerName) { Set-HVVMState $vm 'Off', 'Saved' 'Running' }
}

function Stop-VM {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$Name, [string]$ComputerName, [switch]$Force)
    foreach ($vm in Find-HVVM $Name $ComputerName) {
        if ($vm.State -eq 'Running' -and -not ($vm.IntegrationServices | Where-Object { $_.Name -eq 'Shutdown' -and $_.Enabled })) {
            throw "The virtual machine '$($vm.Name)' cannot be shut down: its Shutdown integration service is not enabled."
        }
        Set-HVVMState $vm 'Running' 'Off'
    }
}

function Save-VM {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$Name, [string]$ComputerName)
    foreach ($vm in Find-HVVM $Name $ComputerName) { Set-HVVMState $vm 'Running', 'Paused' 'Saved' }
}

function Suspend-VM {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$Name, [string]$ComputerName)
    foreach ($vm in Find-HVVM $Name $ComputerName) { Set-HVVMState $vm 'Running' 'Paused' }
}

function Resume-VM {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$Name, [string]$ComputerName)
    foreach ($vm in Find-HVVM $Name $ComputerName) { Set-HVVMState $vm 'Paused' 'Running' }
}

function Restart-VM {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$Name, [string]$ComputerName, [switch]$Force)
    foreach ($vm in Find-HVVM $Name $ComputerName) { Set-HVVMState $vm 'Running' 'Running' }
}

function Remove-VMSavedState {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$VMName, [string]$ComputerName)
    foreach ($vm in Find-HVVM $VMName $ComputerName) { Set-HVVMState $vm 'Saved' 'Off' }
}

# Writes the export of VM (a record) under Path and returns the configuration file's path.
function Export-HVRecord($VM, [string]$Path) {
    $folder = Join-Path $Path $VM.Name
    $config = Join-Path (Join-Path $folder 'Virtual Machines') ($VM.Id + '.vmcx')
    if (Test-Path -LiteralPath $config) { throw "Failed to export '$($VM.Name)': '$config' already exists." }
    New-Item -ItemType Directory -Path (Split-Path $config) -Force | Out-Null
    $copy = Copy-HVObject ($VM | Select-Object -Property * -ExcludeProperty StateFile, ComputerName)
    Move-HVDiskFiles $copy (Join-Path $folder 'Virtual Hard Disks') $true
    $copy | ConvertTo-Json -Depth 12 | Set-Content -LiteralPath $config
}

function Export-VM {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$Name, [Parameter(Mandatory = $true)][string]$Path, [string]$ComputerName)
    foreach ($vm in Find-HVVM $Name $ComputerName) { Export-HVRecord $vm $Path }
}

function Import-VM {
    [CmdletBinding()]
    param(
        [Parameter(Mandatory = $true, Position = 0)][string]$Path, [switch]$Copy, [switch]$GenerateNewId,
        [string]$VhdDestinationPath, [string]$VirtualMachinePath, [string]$SnapshotFilePath, [string]$SmartPagingFilePath,
        [string]$VhdSourcePath, [string]$ComputerName
    )
    if (-not (Test-Path -LiteralPath $Path -PathType Leaf)) { throw "The system cannot find the file specified: '$Path'." }
    $hostRecord = Get-HVHost $ComputerName
    $vm = Get-Content -LiteralPath $Path -Raw | ConvertFrom-Json
    $vm | Add-Member -NotePropertyName ComputerName -NotePropertyValue $hostRecord.Name -Force
    Complete-HVVM $vm | Out-Null
    if ($GenerateNewId) { $vm.Id = [guid]::NewGuid().ToString() }
    elseif (Get-HVVMs $hostRecord.Name | Where-Object { $_.Id -eq $vm.Id }) {
        throw "Failed to import the virtual machine: a virtual machine with the identifier '$($vm.Id)' already exists."
    }
    $folder = Split-Path (Split-Path $Path -Parent) -Parent
    $disks = if ($VhdSourcePath) { $VhdSourcePath } else { Join-Path $folder 'Virtual Hard Disks' }
    foreach ($disk in $vm.HardDrives) {
        $found = Join-Path $disks (Split-Path $disk.Path -Leaf)
        if (Test-Path -LiteralPath $found) { $disk.Path = $found }
    }
    $vmPath = $folder
    if ($Copy) {
        $vmPath = if ($VirtualMachinePath) { $VirtualMachinePath } else { $hostRecord.VirtualMachinePath }
        Move-HVDiskFiles $vm $(if ($VhdDestinationPath) { $VhdDestinationPath } else { $hostRecord.VirtualHardDiskPath }) $true
    }
    $vm.Path = $vmPath
    $vm.ConfigurationLocation = $vmPath
    $vm.SnapshotFileLocation = if ($SnapshotFilePath) { $SnapshotFilePath } else { $vmPath }
    $vm.SmartPagingFilePath = if ($SmartPagingFilePath) { $SmartPagingFilePath } else { $vmPath }
    $vm.State = 'Off'
    Save-HVVM $vm $hostRecord.Name
    ConvertTo-HVVMObject $vm
}

function Move-VM {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Name, [Parameter(Mandatory = $true)][string]$DestinationHost,
        [string]$DestinationStoragePath, [switch]$RetainVhdCopiesOnSource, [string]$ComputerName)
    $vm = @(Find-HVVM $Name $ComputerName)[0]
    $source = Get-HVHost $ComputerName
    $target = Get-HVHost $DestinationHost
    if ($source.Name -eq $target.Name) { throw "The virtual machine '$Name' is already on host '$($target.Name)'." }
    foreach ($h in $source, $target) {
        if (-not $h.VirtualMachineMigrationEnabled) { throw "Virtual machine migration is not enabled on host '$($h.Name)'." }
    }
    if ($DestinationStoragePath) {
        Move-HVDiskFiles $vm $DestinationStoragePath $RetainVhdCopiesOnSource.IsPresent
        foreach ($key in 'Path', 'ConfigurationLocation', 'SnapshotFileLocation', 'SmartPagingFilePath') { $vm.$key = $DestinationStoragePath }
    }
    Remove-Item -LiteralPath $vm.StateFile -Force
    $vm.StateFile = $null
    Save-HVVM $vm $target.Name
}

function Move-VMStorage {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$VMName, [string]$DestinationStoragePath, [string]$VirtualMachinePath,
        [string]$SnapshotFilePath, [string]$SmartPagingFilePath, [switch]$RetainVhdCopiesOnSource, [string]$ComputerName)
    foreach ($vm in Find-HVVM $VMName $ComputerName) {
        if ($DestinationStoragePath) {
            Move-HVDiskFiles $vm $DestinationStoragePath $RetainVhdCopiesOnSource.IsPresent
            $VirtualMachinePath = $SnapshotFilePath = $SmartPagingFilePath = $DestinationStoragePath
        }
        if ($VirtualMachinePath) { $vm.Path = $VirtualMachinePath; $vm.ConfigurationLocation = $VirtualMachinePath }
        if ($SnapshotFilePath) { $vm.SnapshotFileLocation = $SnapshotFilePath }
        if ($SmartPagingFilePath) { $vm.SmartPagingFilePath = $SmartPagingFilePath }
        Save-HVVM $vm
    }
}

function Grant-VMConnectAccess {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true)][string[]]$VMName, [Parameter(Mandatory = $true)][string[]]$UserName, [string]$ComputerName)
    foreach ($vm in Find-HVVM $VMName $ComputerName) {
        foreach ($user in $UserName) {
            if (-not ($vm.ConnectAccess | Where-Object { $_.UserName -eq $user })) { $vm.ConnectAccess = @($vm.ConnectAccess) + [PSCustomObject]@{ UserName = $user } }
        }
        Save-HVVM $vm
    }
}

function Revoke-VMConnectAccess {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true)][string[]]$VMName, [Parameter(Mandatory = $true)][string[]]$UserName, [string]$ComputerName)
    foreach ($vm in Find-HVVM $VMName $ComputerName) {
        foreach ($user in $UserName) {
            if (-not ($vm.ConnectAccess | Where-Object { $_.UserName -eq $user })) { throw "The user '$user' has no connect access to the virtual machine '$($vm.Name)'." }
            $vm.ConnectAccess = @($vm.ConnectAccess | Where-Object { $_.UserName -ne $user })
        }
        Save-HVVM $vm
    }
}
