# The snapshots of the virtual machine VMName (Get-VMSnapshot) and their number.
try {
    $name = $%id%VMName%id%
    $snapshots = @(Get-VMSnapshot -VMName $name -ErrorAction Stop)
    $%id%SnapshotList%id% = $snapshots
    $%id%SnapshotCount%id% = $snapshots.Count
    $msg = "Found " + $snapshots.Count + " snapshots of the virtual machine $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the snapshots of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
