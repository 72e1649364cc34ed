# Stand-in for the Hyper-V cmdlets of a VM's hardware: Set-VMProcessor, Set-VMMemory, Get-/Set-VMBios,
# Add-/Get-/Remove-VMScsiController, Get-/Set-VMDvdDrive, Add-/Get-VMNetworkAdapter,
# Get-/Enable-/Disable-VMIntegrationService and Set-VMComPort, over the VM records (State.ps1).
# As on a generation 1 VM, controllers, processor count, BIOS and network adapters change only
# while the VM is off.

function Set-HVProcessorCount($VM, [long]$Count) {
    Assert-HVVMState $VM 'Off'
    $logical = (Get-HVHost $VM.ComputerName).LogicalProcessorCount
    if ($Count -lt 1 -or $Count -gt $logical) {
        throw "The virtual machine '$($VM.Name)' cannot have $Count virtual processors: the host has $logical logical processors."
    }
    $VM.Processor.Count = $Count
}

function Set-HVMemory($VM, $Minimum, $Maximum) {
    $memory = $VM.Memory
    if ($null -ne $Minimum) { $memory.Minimum = [long]$Minimum }
    if ($null -ne $Maximum) { $memory.Maximum = [long]$Maximum }
    if ($memory.Minimum -gt $memory.Maximum) {
        throw "The minimum memory of '$($VM.Name)' ($($memory.Minimum / 1MB) MB) cannot be more than its maximum memory ($($memory.Maximum / 1MB) MB)."
    }
    if ($memory.DynamicMemoryEnabled -and ($memory.Startup -lt $memory.Minimum -or $memory.Startup -gt $memory.Maximum)) {
        throw "The startup memory of '$($VM.Name)' ($($memory.Startup / 1MB) MB) must lie between its minimum and maximum memory."
    }
}

function Set-VMProcessor {
    [CmdletBinding()]
    param(
        [Parameter(Mandatory = $true, Position = 0)][string[]]$VMName, [string]$ComputerName, [long]$Count,
        [ValidateRange(0, 100)][long]$Maximum, [ValidateRange(0, 100)][long]$Reserve, [ValidateRange(1, 10000)][int]$RelativeWeight,
        [long]$MaximumCountPerNumaNode, [long]$MaximumCountPerNumaSocket, [bool]$CompatibilityForMigrationEnabled,
        [bool]$CompatibilityForOlderOperatingSystemsEnabled, [string]$ResourcePoolName
    )
    foreach ($vm in Find-HVVM $VMName $ComputerName) {
        if ($PSBoundParameters.ContainsKey('Count')) { Set-HVProcessorCount $vm $Count }
        if ($ResourcePoolName -and $ResourcePoolName -ne 'Primordial') { Find-HVResourcePool $ResourcePoolName 'Processor' $vm.ComputerName | Out-Null }
        foreach ($key in 'Maximum', 'Reserve', 'RelativeWeight', 'MaximumCountPerNumaNode', 'MaximumCountPerNumaSocket',
                'CompatibilityForMigrationEnabled', 'CompatibilityForOlderOperatingSystemsEnabled', 'ResourcePoolName') {
            if (-not $PSBoundParameters.ContainsKey($key)) { continue }
            if ($key -like 'Compatibility*') { Assert-HVVMState $vm 'Off' }
            $vm.Processor.$key = $PSBoundParameters[$key]
        }
        if ($vm.Processor.Reserve -gt $vm.Processor.Maximum) { throw "The processor reserve of '$($vm.Name)' cannot be more than its maximum." }
        Save-HVVM $vm
    }
}

function Set-VMMemory {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$VMName, [string]$ComputerName, [long]$MinimumBytes, [long]$MaximumBytes)
    foreach ($vm in Find-HVVM $VMName $ComputerName) {
        Set-HVMemory $vm $PSBoundParameters['MinimumBytes'] $PSBoundParameters['MaximumBytes']
        Save-HVVM $vm
    }
}

function Get-VMBios {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$VMName, [string]$ComputerName)
    foreach ($vm in Find-HVVM $VMName $ComputerName) {
        New-HVObject 'VMBios' ([ordered]@{ VMName = $vm.Name; VMId = $vm.Id; NumLockEnabled = [bool]$vm.Bios.NumLockEnabled
            StartupOrder = @($vm.Bios.StartupOrder) }) 'VMName'
    }
}

function Set-VMBios {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$VMName, [string]$ComputerName, [switch]$EnableNumLock,
        [switch]$DisableNumLock, [ValidateSet('CD', 'IDE', 'LegacyNetworkAdapter', 'Floppy')][string[]]$StartupOrder)
    $devices = 'CD', 'IDE', 'LegacyNetworkAdapter', 'Floppy'
    if ($StartupOrder -and (@($StartupOrder | Sort-Object -Unique).Count -ne 4 -or $StartupOrder.Count -ne 4)) {
        throw "The startup order must name each of the devices CD, IDE, LegacyNetworkAdapter and Floppy once."
    }
    foreach ($vm in Find-HVVM $VMName $ComputerName) {
        Assert-HVVMState $vm 'Off'
        if ($EnableNumLock) { $vm.Bios.NumLockEnabled = $true }
        if ($DisableNumLock) { $vm.Bios.NumLockEnabled = $false }
        if ($StartupOrder) { $vm.Bios.StartupOrder = @($StartupOrder | ForEach-Object { $d = $_; $devices | Where-Object { $_ -eq $d } }) }
        Save-HVVM $vm
    }
}

function Get-VMScsiController {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$VMName, [string]$ComputerName)
    foreach ($vm in Find-HVVM $VMName $ComputerName) {
        foreach ($controller in $vm.ScsiControllers) {
            New-HVObject 'VMScsiController' ([ordered]@{ Name = 'SCSI Controller'; VMName = $vm.Name; VMId = $vm.Id; ComputerName = $vm.ComputerName
                ControllerNumber = $controller.ControllerNumber
                Drives = @($vm.HardDrives | Where-Object { $_.ControllerType -eq 'SCSI' -and $_.ControllerNumber -eq $controller.ControllerNumber } |
                    ForEach-Object { ConvertTo-HVDriveObject $vm $_ 'HardDiskDrive' }) }) 'VMName', 'ControllerNumber'
        }
    }
}

function Add-VMScsiController {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$VMName, [string]$ComputerName)
    foreach ($vm in Find-HVVM $VMName $ComputerName) {
        Assert-HVVMState $vm 'Off'
        $count = @($vm.ScsiControllers).Count
        if ($count -ge 4) { throw "The virtual machine '$($vm.Name)' already has the largest number of SCSI controllers (4)." }
        $vm.ScsiControllers = @($vm.ScsiControllers) + [PSCustomObject]@{ ControllerNumber = $count }
        Save-HVVM $vm
    }
}

# Removes the controller and the drives on it; the controllers after it move up one number.
function Remove-VMScsiController {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$VMName, [Parameter(Mandatory = $true)][int]$ControllerNumber, [string]$ComputerName)
    foreach ($vm in Find-HVVM $VMName $ComputerName) {
        Assert-HVVMState $vm 'Off'
        if (@($vm.ScsiControllers.ControllerNumber) -notcontains $ControllerNumber) {
            throw "The virtual machine '$($vm.Name)' has no SCSI controller number $ControllerNumber."
        }
        $vm.ScsiControllers = @($vm.ScsiControllers | Where-Object { $_.ControllerNumber -ne $ControllerNumber })
        foreach ($list in 'HardDrives', 'DvdDrives') {
            $vm.$list = @($vm.$list | Where-Object { $_.ControllerType -ne 'SCSI' -or $_.ControllerNumber -ne $ControllerNumber })
            foreach ($drive in $vm.$list | Where-Object { $_.ControllerType -eq 'SCSI' -and $_.ControllerNumber -gt $ControllerNumber }) { $drive.ControllerNumber-- }
        }
        foreach ($controller in $vm.ScsiControllers | Where-Object { $_.ControllerNumber -gt $ControllerNumber }) { $controller.ControllerNumber-- }
        Save-HVVM $vm
    }
}

function Find-HVDvdDrive($VM, $ControllerNumber, $ControllerLocation) {
    @($VM.DvdDrives | Where-Object { ($null -eq $ControllerNumber -or $_.ControllerNumber -eq $ControllerNumber) -and
        ($null -eq $ControllerLocation -or $_.ControllerLocation -eq $ControllerLocation) })
}

function Get-VMDvdDrive {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$VMName, [string]$ComputerName, [Nullable[int]]$ControllerNumber, [Nullable[int]]$ControllerLocation)
    foreach ($vm in Find-HVVM $VMName $ComputerName) {
        Find-HVDvdDrive $vm $ControllerNumber $ControllerLocation | ForEach-Object { ConvertTo-HVDriveObject $vm $_ 'DvdDrive' }
    }
}

# Changes the media (Path: an ISO file; empty ejects) or the place of the DVD drive at
# ControllerNumber:ControllerLocation.
function Set-VMDvdDrive {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$VMName, [Parameter(Mandatory = $true)][int]$ControllerNumber,
        [Parameter(Mandatory = $true)][int]$ControllerLocation, [AllowNull()][AllowEmptyString()][string]$Path,
        [Nullable[int]]$ToControllerNumber, [Nullable[int]]$ToControllerLocation, [string]$ComputerName)
    foreach ($vm in Find-HVVM $VMName $ComputerName) {
        $drive = Find-HVDvdDrive $vm $ControllerNumber $ControllerLocation | Select-Object -First 1
        if (-not $drive) { throw "The virtual machine '$($vm.Name)' has no DVD drive at controller $ControllerNumber location $ControllerLocation." }
        if ($PSBoundParameters.ContainsKey('Path')) {
            if ($Path -and -not (Test-Path -LiteralPath $Path -PathType Leaf)) { throw "Failed to add device 'Virtual CD/DVD Disk': the system cannot find the file '$Path'." }
            $drive.Path = if ($Path) { (Resolve-Path -LiteralPath $Path).Path } else { '' }
        }
        if ($null -ne $ToControllerNumber -or $null -ne $ToControllerLocation) {
            Assert-HVVMState $vm 'Off'
            $number = if ($null -ne $ToControllerNumber) { $ToControllerNumber } else { $ControllerNumber }
            $location = if ($null -ne $ToControllerLocation) { $ToControllerLocation } else { $ControllerLocation }
            if ($number -ne $ControllerNumber -or $location -ne $ControllerLocation) {
                Assert-HVSlotFree $vm $drive.ControllerType $number $location
                $drive.ControllerNumber = $number
                $drive.ControllerLocation = $location
            }
        }
        Save-HVVM $vm
    }
}

function ConvertTo-HVAdapterObject($VM, $Nic) {
    $switch = if ($Nic.SwitchName) { Get-HVRecords 'switches' $VM.ComputerName | Where-Object { $_.Name -eq $Nic.SwitchName } | Select-Object -First 1 }
    New-HVObject 'VMNetworkAdapter' ([ordered]@{ Name = $Nic.Name; Id = $Nic.Id; VMName = $VM.Name; VMId = $VM.Id; ComputerName = $VM.ComputerName
        IsLegacy = [bool]$Nic.IsLegacy; IsManagementOs = $false; SwitchName = $Nic.SwitchName; SwitchId = [string]$switch.Id
        Connected = [bool]$Nic.SwitchName; PoolName = $Nic.PoolName; MacAddress = $Nic.MacAddress; DynamicMacAddressEnabled = [bool]$Nic.DynamicMacAddressEnabled
        MacAddressSpoofing = $Nic.MacAddressSpoofing; AllowTeaming = $Nic.AllowTeaming; VirtualSubnetId = $Nic.VirtualSubnetId
        VMQWeight = $Nic.VMQWeight; VMQUsage = 0; IOVWeight = $Nic.IOVWeight; IOVUsage = 0; BandwidthPercentage = $Nic.BandwidthPercentage
        Status = @(if ($VM.State -eq 'Running' -and $Nic.SwitchName) { 'Ok' }); IPAddresses = @()
    }) 'Name', 'VMName', 'SwitchName', 'MacAddress'
}

function Get-VMNetworkAdapter {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$VMName, [string]$ComputerName)
    foreach ($vm in Find-HVVM $VMName $ComputerName) {
        $vm.NetworkAdapters | ForEach-Object { ConvertTo-HVAdapterObject $vm $_ }
    }
}

function Add-VMNetworkAdapter {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$VMName, [string]$Name = 'Network Adapter', [string]$SwitchName,
        [bool]$IsLegacy, [string]$ComputerName)
    foreach ($vm in Find-HVVM $VMName $ComputerName) {
        Assert-HVVMState $vm 'Off'
        if ($SwitchName) { $SwitchName = (Find-HVSwitch $SwitchName $vm.ComputerName).Name }
        $vm.NetworkAdapters = @($vm.NetworkAdapters) + [PSCustomObject]@{ Name = $Name; IsLegacy = $IsLegacy; SwitchName = $SwitchName }
        Save-HVVM (Complete-HVVM $vm)
    }
}

function Get-VMIntegrationService {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$VMName, [string]$ComputerName)
    foreach ($vm in Find-HVVM $VMName $ComputerName) {
        foreach ($service in $vm.IntegrationServices) {
            New-HVObject 'VMIntegrationComponent' ([ordered]@{ Name = $service.Name; VMName = $vm.Name; VMId = $vm.Id; Enabled = [bool]$service.Enabled
                PrimaryStatusDescription = if ($service.Enabled -and $vm.State -eq 'Running') { 'OK' } else { '' } }) 'VMName', 'Name', 'Enabled'
        }
    }
}

function Set-HVIntegrationService([string[]]$VMName, [string[]]$Name, [string]$ComputerName, [bool]$Enabled) {
    foreach ($vm in Find-HVVM $VMName $ComputerName) {
        foreach ($n in $Name) {
            $service = $vm.IntegrationServices | Where-Object { $_.Name -eq $n }
            if (-not $service) { throw "The virtual machine '$($vm.Name)' has no integration service named '$n'." }
            $service.Enabled = $Enabled
        }
        Save-HVVM $vm
    }
}

function Enable-VMIntegrationService {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$Name, [Parameter(Mandatory = $true)][string[]]$VMName, [string]$ComputerName)
    Set-HVIntegrationService $VMName $Name $ComputerName $true
}

function Disable-VMIntegrationService {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$Name, [Parameter(Mandatory = $true)][string[]]$VMName, [string]$ComputerName)
    Set-HVIntegrationService $VMName $Name $ComputerName $false
}

# Connects COM port Number (1 or 2) to the named pipe Path (empty: no connection).
function Set-VMComPort {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$VMName, [Parameter(Mandatory = $true)][ValidateRange(1, 2)][int]$Number,
        [AllowEmptyString()][string]$Path, [string]$ComputerName)
    foreach ($vm in Find-HVVM $VMName $ComputerName) {
        ($vm.ComPorts | Where-Object { $_.Number -eq $Number }).Path = $Path
        Save-HVVM $vm
    }
}
