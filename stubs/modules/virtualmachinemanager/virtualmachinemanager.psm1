# Stand-in for the Virtual Machine Manager cmdlets Get-SCVirtualMachine, New-SCVMCheckpoint,
# Get-/New-/Set-/Remove-SCVirtualDVDDrive and Get-SCISO. The VMM server here manages the hosts of
# the Hyper-V stand-in and works on the same VM records (it dot-sources Hyper-V/State.ps1, which
# describes them). Its library is the folder <state>/vmm/MSSCVMMLibrary of this machine
# (<state> = $env:PEE_STANDIN_STATE): Get-SCISO lists the .iso files found there.

. (Join-Path (Join-Path (Split-Path $PSScriptRoot -Parent) 'Hyper-V') 'State.ps1')

$script:SCStatus = @{ Off = 'PowerOff'; Running = 'Running'; Paused = 'Paused'; Saved = 'Saved' }

function ConvertTo-SCVMObject($VM) {
    New-HVObject 'VM' ([ordered]@{ Name = $VM.Name; ID = $VM.Id; VMId = $VM.Id; Status = $script:SCStatus[$VM.State]
        VMHost = $VM.ComputerName; HostName = $VM.ComputerName; CPUCount = $VM.Processor.Count; Memory = [long]($VM.Memory.Startup / 1MB)
        Description = $VM.Notes }) 'Name', 'Status' 'Microsoft.SystemCenter.VirtualMachineManager'
}

# The VM record behind a VMM object (a VM, or a drive or checkpoint of one).
function Get-SCRecord($Object) {
    $vm = Get-HVVMs $Object.VMHost | Where-Object { $_.Id -eq $Object.VMId }
    if (-not $vm) { throw "The virtual machine '$($Object.Name)' no longer exists on host '$($Object.VMHost)'." }
    $vm
}

function Get-SCVirtualMachine {
    [CmdletBinding()]
    param([Parameter(Position = 0)][string]$Name = '*')
    foreach ($h in Get-HVHostNames) { Get-HVVMs $h | Where-Object { $_.Name -like $Name } | ForEach-Object { ConvertTo-SCVMObject $_ } }
}

function New-SCVMCheckpoint {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true)]$VM, [string]$Name)
    $record = Get-SCRecord $VM
    if (-not $Name) { $Name = $record.Name + ' - ' + (Get-Date).ToString('M/d/yyyy h:mm:ss tt') }
    $snapshot = Add-HVSnapshot $record $Name
    Save-HVVM $record
    New-HVObject 'VMCheckpoint' ([ordered]@{ Name = $Name; Description = $snapshot.Notes; CheckpointID = $snapshot.Id; VM = $VM
        VMId = $record.Id; VMHost = $record.ComputerName; AddedTime = $snapshot.CreationTime }) 'Name' 'Microsoft.SystemCenter.VirtualMachineManager'
}

function Get-SCLibraryFolder {
    $root = $env:PEE_STANDIN_STATE
    if ([string]::IsNullOrEmpty($root)) { $root = Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }
    $folder = Join-Path (Join-Path $root 'vmm') 'MSSCVMMLibrary'
    if (-not (Test-Path -LiteralPath $folder)) { New-Item -ItemType Directory -Path $folder -Force | Out-Null }
    $folder
}

function Get-SCISO {
    [CmdletBinding()]
    param()
    foreach ($file in Get-ChildItem -LiteralPath (Get-SCLibraryFolder) -Filter '*.iso' -File -Recurse) {
        New-HVObject 'ISO' ([ordered]@{ Name = $file.Name; SharePath = $file.FullName; Size = $file.Length
            LibraryServer = [Environment]::MachineName }) 'Name' 'Microsoft.SystemCenter.VirtualMachineManager'
    }
}

function ConvertTo-SCDvdObject($VM, $Drive) {
    $iso = if ($Drive.Path) { Get-SCISO | Where-Object { $_.SharePath -eq $Drive.Path } }
    New-HVObject 'VirtualDVDDrive' ([ordered]@{ Name = 'DVD Drive'; BusType = $Drive.ControllerType; Bus = $Drive.ControllerNumber
        LUN = $Drive.ControllerLocation; ISO = $iso; Connection = if ($Drive.Path) { 'ISOImage' } else { 'None' }
        VMId = $VM.Id; VMHost = $VM.ComputerName }) 'BusType', 'Bus', 'LUN', 'Connection' 'Microsoft.SystemCenter.VirtualMachineManager'
}

function Find-SCDvdDrive($Drive) {
    $record = Get-SCRecord $Drive
    $found = $record.DvdDrives | Where-Object { $_.ControllerType -eq $Drive.BusType -and $_.ControllerNumber -eq $Drive.Bus -and $_.ControllerLocation -eq $Drive.LUN }
    if (-not $found) { throw "The virtual DVD drive on $($Drive.BusType) $($Drive.Bus):$($Drive.LUN) no longer exists." }
    $record, $found
}

function Get-SCVirtualDVDDrive {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true)]$VM)
    $record = Get-SCRecord $VM
    foreach ($drive in $record.DvdDrives) { ConvertTo-SCDvdObject $record $drive }
}

function New-SCVirtualDVDDrive {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true)]$VM, [Parameter(Mandatory = $true)][int]$Bus, [Parameter(Mandatory = $true)][int]$LUN)
    $record = Get-SCRecord $VM
    Assert-HVVMState $record 'Off'
    Assert-HVSlotFree $record 'IDE' $Bus $LUN
    $drive = [PSCustomObject]@{ ControllerType = 'IDE'; ControllerNumber = $Bus; ControllerLocation = $LUN; Path = '' }
    $record.DvdDrives = @($record.DvdDrives) + $drive
    Save-HVVM $record
    ConvertTo-SCDvdObject $record $drive
}

function Set-SCVirtualDVDDrive {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true)]$VirtualDVDDrive, [Parameter(Mandatory = $true)]$ISO)
    $record, $drive = Find-SCDvdDrive $VirtualDVDDrive
    if (-not (Test-Path -LiteralPath $ISO.SharePath -PathType Leaf)) { throw "The ISO image '$($ISO.SharePath)' is not in the library." }
    $drive.Path = $ISO.SharePath
    Save-HVVM $record
    ConvertTo-SCDvdObject $record $drive
}

function Remove-SCVirtualDVDDrive {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true)]$VirtualDVDDrive)
    $record, $drive = Find-SCDvdDrive $VirtualDVDDrive
    Assert-HVVMState $record 'Off'
    $record.DvdDrives = @($record.DvdDrives | Where-Object { $_ -ne $drive })
    Save-HVVM $record
}
