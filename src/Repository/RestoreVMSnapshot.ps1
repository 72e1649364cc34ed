# Reverts the virtual machine VMName to its snapshot SnapshotName (Restore-VMSnapshot): the VM's
# settings become those kept in the snapshot; it is then off, or saved when the snapshot was taken
# while it ran.
try {
    Import-Module Hyper-V -ErrorAction Stop
    $name = $%id%VMName%id%
    $snapshot = $%id%SnapshotName%id%
    Restore-VMSnapshot -VMName $name -Name $snapshot -Confirm:$false -ErrorAction Stop
    $state = (Get-VM -Name $name -ErrorAction Stop).State
    $msg = "Restored the virtual machine $name to its snapshot $snapshot, now $state"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not restore the snapshot " + $%id%SnapshotName%id% + " of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
