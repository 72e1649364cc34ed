# Stand-in for the Hyper-V snapshot (checkpoint) cmdlets: Checkpoint-VM, Get-, Remove-, Rename-,
# Restore- and Export-VMSnapshot, over the Snapshots list of each VM record (State.ps1). A
# snapshot keeps the VM's settings as they were; restoring it puts them back.

function ConvertTo-HVSnapshotObject($VM, $Snapshot) {
    $parent = $VM.Snapshots | Where-Object { $_.Id -eq $Snapshot.ParentSnapshotId }
    New-HVObject 'VMSnapshot' ([ordered]@{ Name = $Snapshot.Name; Id = $Snapshot.Id; VMName = $VM.Name; VMId = $VM.Id
        ComputerName = $VM.ComputerName; SnapshotType = $Snapshot.SnapshotType; State = $Snapshot.State
        ParentSnapshotId = $Snapshot.ParentSnapshotId; ParentSnapshotName = $parent.Name; CreationTime = [datetime]$Snapshot.CreationTime
        Notes = $Snapshot.Notes; Path = $VM.SnapshotFileLocation; IsClustered = $false; IsDeleted = $false
        SizeOfSystemFiles = $Snapshot.SizeOfSystemFiles }) 'Name', 'VMName'
}

# The snapshots of the VM named Name (wildcards allowed); a plain name that matches none is an error.
function Find-HVSnapshot($VM, [string]$Name = '*') {
    $found = @($VM.Snapshots | Where-Object { $_.Name -like $Name })
    if (-not $found.Count -and -not [WildcardPattern]::ContainsWildcardCharacters($Name)) {
        throw "Hyper-V was unable to find a snapshot with name `"$Name`" of the virtual machine '$($VM.Name)'."
    }
    $found
}

function Checkpoint-VM {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$Name, [string]$SnapshotName, [string]$ComputerName)
    foreach ($vm in Find-HVVM $Name $ComputerName) {
        $title = if ($SnapshotName) { $SnapshotName } else { $vm.Name + ' - (' + (Get-Date).ToString('M/d/yyyy - h:mm:ss tt') + ')' }
        Add-HVSnapshot $vm $title | Out-Null
        Save-HVVM $vm
    }
}

function Get-VMSnapshot {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$VMName, [string]$Name = '*', [string]$ComputerName)
    foreach ($vm in Find-HVVM $VMName $ComputerName) {
        Find-HVSnapshot $vm $Name | ForEach-Object { ConvertTo-HVSnapshotObject $vm $_ }
    }
}

# Removes the snapshot; its children then hang from its parent.
function Remove-VMSnapshot {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$VMName, [Parameter(Mandatory = $true)][string]$Name,
        [string]$ComputerName)
    foreach ($vm in Find-HVVM $VMName $ComputerName) {
        foreach ($snapshot in Find-HVSnapshot $vm $Name) {
            $vm.Snapshots = @($vm.Snapshots | Where-Object { $_.Id -ne $snapshot.Id })
            foreach ($child in $vm.Snapshots | Where-Object { $_.ParentSnapshotId -eq $snapshot.Id }) { $child.ParentSnapshotId = $snapshot.ParentSnapshotId }
            if ($vm.ParentSnapshotId -eq $snapshot.Id) { $vm.ParentSnapshotId = $snapshot.ParentSnapshotId }
        }
        Save-HVVM $vm
    }
}

function Rename-VMSnapshot {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$VMName, [Parameter(Mandatory = $true)][string]$Name,
        [Parameter(Mandatory = $true)][string]$NewName, [string]$ComputerName)
    foreach ($vm in Find-HVVM $VMName $ComputerName) {
        foreach ($snapshot in Find-HVSnapshot $vm $Name) { $snapshot.Name = $NewName }
        Save-HVVM $vm
    }
}

# Puts the settings kept in the snapshot back; the VM is then off, or saved when the snapshot
# was taken while it ran.
function Restore-VMSnapshot {
    [CmdletBinding(SupportsShouldProcess = $true, ConfirmImpact = 'High')]
    param([Parameter(Mandatory = $true, Position = 0)][string]$VMName, [Parameter(Mandatory = $true)][string]$Name, [string]$ComputerName)
    foreach ($vm in Find-HVVM $VMName $ComputerName) {
        $snapshot = @(Find-HVSnapshot $vm $Name)[0]
        if (-not $PSCmdlet.ShouldProcess($vm.Name, "Apply snapshot '$($snapshot.Name)'")) { continue }
        foreach ($p in @($snapshot.Config.PSObject.Properties | Where-Object { $_ })) { $vm.($p.Name) = Copy-HVObject $p.Value }
        $vm.State = if ($snapshot.State -eq 'Off') { 'Off' } else { 'Saved' }
        $vm.ParentSnapshotId = $snapshot.Id
        Save-HVVM $vm
    }
}

# Exports the VM as it was in the snapshot (Export-VM's layout), without its snapshots.
function Export-VMSnapshot {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$VMName, [Parameter(Mandatory = $true)][string]$Name,
        [Parameter(Mandatory = $true)][string]$Path, [string]$ComputerName)
    foreach ($vm in Find-HVVM $VMName $ComputerName) {
        $snapshot = @(Find-HVSnapshot $vm $Name)[0]
        $copy = Copy-HVObject $vm
        foreach ($p in @($snapshot.Config.PSObject.Properties | Where-Object { $_ })) { $copy.($p.Name) = $p.Value }
        $copy.State = 'Off'
        $copy.Snapshots = @()
        $copy.ParentSnapshotId = $null
        Export-HVRecord $copy $Path
    }
}
