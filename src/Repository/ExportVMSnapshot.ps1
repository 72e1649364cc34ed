# Exports the virtual machine VMName as it was in its snapshot SnapshotName to the folder Path
# (Export-VMSnapshot), into <Path>/<VM name>.
try {
    $name = $%id%VMName%id%
    $snapshot = $%id%SnapshotName%id%
    $path = $%id%Path%id%
    Export-VMSnapshot -VMName $name -Name $snapshot -Path $path -ErrorAction Stop
    $msg = "Exported the snapshot $snapshot of the virtual machine $name to $path"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not export the snapshot " + $%id%SnapshotName%id% + " of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
