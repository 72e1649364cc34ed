# The snapshot whose Id is SnapshotId of the virtual machine VMName (Get-VMSnapshot): its
# properties, with its parent snapshot's Id and name (empty for a first snapshot).
try {
    $name = $%id%VMName%id%
    $id = [string]$%id%SnapshotId%id%
    $snapshot = Get-VMSnapshot -VMName $name -ErrorAction Stop | Where-Object { [string]$_.Id -eq $id } | Select-Object -First 1
    if (-not $snapshot) { throw "The virtual machine $name has no snapshot with the Id $id" }
    $%id%SnapshotType%id% = [string]$snapshot.SnapshotType
    $%id%VMId%id% = [string]$snapshot.VMId
    $%id%VirtualMachineName%id% = $snapshot.VMName
    $%id%State%id% = [string]$snapshot.State
    $%id%Id%id% = [string]$snapshot.Id
    $%id%Name%id% = $snapshot.Name
    $%id%Notes%id% = $snapshot.Notes
    $%id%Path%id% = $snapshot.Path
    $%id%CreationTime%id% = $snapshot.CreationTime
    $%id%IsClustered%id% = $snapshot.IsClustered
    $%id%SizeOfSystemFiles%id% = [double]$snapshot.SizeOfSystemFiles
    $%id%ParentSnapshotId%id% = [string]$snapshot.ParentSnapshotId
    $%id%ParentSnapshotName%id% = [string]$snapshot.ParentSnapshotName
    $msg = "Read the snapshot " + $snapshot.Name + " of the virtual machine $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not read the snapshot " + $%id%SnapshotId%id% + " of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
