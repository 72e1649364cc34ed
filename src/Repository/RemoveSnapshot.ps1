# Removes the snapshot SnapshotName of the virtual machine VMName (Remove-VMSnapshot); its child
# snapshots then hang from its parent.
try {
    $name = $%id%VMName%id%
    $snapshot = $%id%SnapshotName%id%
    Remove-VMSnapshot -VMName $name -Name $snapshot -ErrorAction Stop
    $msg = "Removed the snapshot $snapshot of the virtual machine $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not remove the snapshot " + $%id%SnapshotName%id% + " of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
