# Stand-in for the Hyper-V cmdlets of a VM's hard disk drives: Add-, Get-, Set- and
# Remove-VMHardDiskDrive, over the HardDrives list of the VM records (State.ps1). A drive holds a
# virtual hard disk file (Path, see Storage.ps1) or, passed through, a disk of the host (DiskNumber:
# one of this machine's disks or a VHD mounted on the host); PoolName is the VHD resource pool it
# is counted in. As on a generation 1 VM, IDE drives change only while the VM is off.

function ConvertTo-HVHardDriveObject($VM, $Drive) {
    $object = ConvertTo-HVDriveObject $VM $Drive 'HardDiskDrive'
    $object | Add-Member -NotePropertyName DiskNumber -NotePropertyValue $Drive.DiskNumber
    $object | Add-Member -NotePropertyName PoolName -NotePropertyValue ([string]$Drive.PoolName)
    $object
}

function Find-HVHardDrive($VM, [string]$ControllerType, $ControllerNumber, $ControllerLocation) {
    @($VM.HardDrives | Where-Object { (-not $ControllerType -or $_.ControllerType -eq $ControllerType) -and
        ($null -eq $ControllerNumber -or $_.ControllerNumber -eq $ControllerNumber) -and ($null -eq $ControllerLocation -or $_.ControllerLocation -eq $ControllerLocation) })
}

# Sets the drive's media: the disk file Path or the host's disk DiskNumber; and its resource pool.
function Set-HVHardDriveMedia($VM, $Drive, [string]$Path, $DiskNumber, [string]$ResourcePoolName) {
    if ($Path) {
        $disk = Read-HVDisk $Path
        if (Get-HVMount $disk.Path) { throw "The virtual hard disk '$($disk.Path)' is in use: it is mounted on the host." }
        $owner = Get-HVDiskOwner $disk.Path
        if ($owner -and $owner.Id -ne $VM.Id) { throw "The virtual hard disk '$($disk.Path)' is already attached to the virtual machine '$($owner.Name)'." }
        $Drive | Add-Member -NotePropertyName Path -NotePropertyValue $disk.Path -Force
        $Drive.PSObject.Properties.Remove('DiskNumber')
    } elseif ($null -ne $DiskNumber) {
        $known = @(Get-HVHostDisks | ForEach-Object { $_.Number }) + @((Get-HVHost).MountedDisks | Where-Object { $_ } | ForEach-Object { $_.DiskNumber })
        if ($known -notcontains $DiskNumber) { throw "Hyper-V was unable to find the disk number $DiskNumber on this computer." }
        $Drive | Add-Member -NotePropertyName Path -NotePropertyValue '' -Force
        $Drive | Add-Member -NotePropertyName DiskNumber -NotePropertyValue ([int]$DiskNumber) -Force
    }
    if ($ResourcePoolName) { $Drive | Add-Member -NotePropertyName PoolName -NotePropertyValue (Find-HVResourcePool $ResourcePoolName 'VHD').Name -Force }
}

# Adds a drive at ControllerNumber:ControllerLocation; either left out takes the first free one.
function Add-VMHardDiskDrive {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$VMName, [ValidateSet('IDE', 'SCSI')][string]$ControllerType = 'IDE',
        [Nullable[int]]$ControllerNumber, [Nullable[int]]$ControllerLocation, [string]$Path, [Nullable[uint32]]$DiskNumber, [string]$ResourcePoolName)
    if (-not $Path -and $null -eq $DiskNumber) { throw "Specify the virtual hard disk (Path) or the host's disk (DiskNumber) of the new drive." }
    foreach ($vm in Find-HVVM $VMName) {
        if ($ControllerType -eq 'IDE') { Assert-HVVMState $vm 'Off' }
        $numbers = if ($null -ne $ControllerNumber) { @($ControllerNumber) } elseif ($ControllerType -eq 'IDE') { 0, 1 } else { @($vm.ScsiControllers.ControllerNumber) }
        $locations = if ($null -ne $ControllerLocation) { @($ControllerLocation) } elseif ($ControllerType -eq 'IDE') { 0, 1 } else { 0..63 }
        $slot = if ($null -ne $ControllerNumber -and $null -ne $ControllerLocation) { $ControllerNumber, $ControllerLocation }
        foreach ($n in $numbers) { foreach ($l in $locations) {
            if (-not $slot -and -not (@($vm.HardDrives) + @($vm.DvdDrives) | Where-Object { $_.ControllerType -eq $ControllerType -and
                $_.ControllerNumber -eq $n -and $_.ControllerLocation -eq $l })) { $slot = $n, $l }
        } }
        if (-not $slot) { throw "The virtual machine '$($vm.Name)' has no free $ControllerType controller location." }
        Assert-HVSlotFree $vm $ControllerType $slot[0] $slot[1]
        $drive = [PSCustomObject]@{ ControllerType = $ControllerType; ControllerNumber = $slot[0]; ControllerLocation = $slot[1]; Path = '' }
        Set-HVHardDriveMedia $vm $drive $Path $DiskNumber $ResourcePoolName
        $vm.HardDrives = @($vm.HardDrives) + $drive
        Save-HVVM $vm
    }
}

function Get-VMHardDiskDrive {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$VMName, [ValidateSet('IDE', 'SCSI')][string]$ControllerType,
        [Nullable[int]]$ControllerNumber, [Nullable[int]]$ControllerLocation)
    foreach ($vm in Find-HVVM $VMName) {
        Find-HVHardDrive $vm $ControllerType $ControllerNumber $ControllerLocation | ForEach-Object { ConvertTo-HVHardDriveObject $vm $_ }
    }
}

# Changes the media or pool of the drive at ControllerType ControllerNumber:ControllerLocation, or
# moves it to ToControllerType ToControllerNumber:ToControllerLocation (VM off).
function Set-VMHardDiskDrive {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$VMName, [Parameter(Mandatory = $true)][ValidateSet('IDE', 'SCSI')][string]$ControllerType,
        [Parameter(Mandatory = $true)][int]$ControllerNumber, [Parameter(Mandatory = $true)][int]$ControllerLocation,
        [ValidateSet('IDE', 'SCSI')][string]$ToControllerType, [Nullable[int]]$ToControllerNumber, [Nullable[int]]$ToControllerLocation,
        [string]$Path, [Nullable[uint32]]$DiskNumber, [string]$ResourcePoolName)
    foreach ($vm in Find-HVVM $VMName) {
        $drive = Find-HVHardDrive $vm $ControllerType $ControllerNumber $ControllerLocation | Select-Object -First 1
        if (-not $drive) { throw "The virtual machine '$($vm.Name)' has no hard drive at $ControllerType controller $ControllerNumber location $ControllerLocation." }
        if ($ControllerType -eq 'IDE' -and ($Path -or $null -ne $DiskNumber)) { Assert-HVVMState $vm 'Off' }
        Set-HVHardDriveMedia $vm $drive $Path $DiskNumber $ResourcePoolName
        $type = if ($ToControllerType) { $ToControllerType } else { $ControllerType }
        $number = if ($null -ne $ToControllerNumber) { $ToControllerNumber } else { $ControllerNumber }
        $location = if ($null -ne $ToControllerLocation) { $ToControllerLocation } else { $ControllerLocation }
        if ($type -ne $ControllerType -or $number -ne $ControllerNumber -or $location -ne $ControllerLocation) {
            Assert-HVVMState $vm 'Off'
            Assert-HVSlotFree $vm $type $number $location
            $drive.ControllerType = $type; $drive.ControllerNumber = $number; $drive.ControllerLocation = $location
        }
        Save-HVVM $vm
    }
}

# Removes drives (given as objects from Get-VMHardDiskDrive, or by VM and slot); the disk files stay.
function Remove-VMHardDiskDrive {
    [CmdletBinding(DefaultParameterSetName = 'Object')]
    param([Parameter(ParameterSetName = 'Object', Mandatory = $true, ValueFromPipeline = $true, Position = 0)][object[]]$VMHardDiskDrive,
        [Parameter(ParameterSetName = 'Slot', Mandatory = $true)][string]$VMName, [Parameter(ParameterSetName = 'Slot', Mandatory = $true)][ValidateSet('IDE', 'SCSI')][string]$ControllerType,
        [Parameter(ParameterSetName = 'Slot', Mandatory = $true)][int]$ControllerNumber, [Parameter(ParameterSetName = 'Slot', Mandatory = $true)][int]$ControllerLocation)
    process {
        $slots = if ($VMHardDiskDrive) { $VMHardDiskDrive } else { [PSCustomObject]@{ VMName = $VMName; ControllerType = $ControllerType
            ControllerNumber = $ControllerNumber; ControllerLocation = $ControllerLocation } }
        foreach ($slot in $slots) {
            $vm = @(Find-HVVM $slot.VMName)[0]
            $drive = Find-HVHardDrive $vm $slot.ControllerType $slot.ControllerNumber $slot.ControllerLocation | Select-Object -First 1
            if (-not $drive) { throw "The virtual machine '$($vm.Name)' has no hard drive at $($slot.ControllerType) controller $($slot.ControllerNumber) location $($slot.ControllerLocation)." }
            if ($drive.ControllerType -eq 'IDE') { Assert-HVVMState $vm 'Off' }
            $vm.HardDrives = @($vm.HardDrives | Where-Object { $_ -ne $drive })
            Save-HVVM $vm
        }
    }
}
