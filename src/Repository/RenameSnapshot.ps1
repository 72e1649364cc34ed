# Renames the snapshot SnapshotName of the virtual machine VMName to NewSnapshotName
# (Rename-VMSnapshot).
try {
    $name = $%id%VMName%id%
    $snapshot = $%id%SnapshotName%id%
    $newName = $%id%NewSnapshotName%id%
    Rename-VMSnapshot -VMName $name -Name $snapshot -NewName $newName -ErrorAction Stop
    $msg = "Renamed the snapshot $snapshot of the virtual machine $name to $newName"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not rename the snapshot " + $%id%SnapshotName%id% + " of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
