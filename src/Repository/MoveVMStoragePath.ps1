# Moves the storage of the virtual machine VMName (Move-VMStorage). MoveOption Same moves all its
# files, its virtual hard disks too, into DestinationPath; Separate moves its configuration to
# VirtualMachinePath, its snapshots to SnapshotFilePath and its smart paging file to
# SmartPagingFilePath, each when given. KeepCopyOnSource True keeps the disks where they were too.
try {
    $name = $%id%VMName%id%
    $params = @{ VMName = $name; ErrorAction = 'Stop'; RetainVhdCopiesOnSource = $%id%KeepCopyOnSource%id% -eq 'True' }
    if ($%id%MoveOption%id% -eq 'Separate') {
        $paths = [ordered]@{ VirtualMachinePath = $%id%VirtualMachinePath%id%; SnapshotFilePath = $%id%SnapshotFilePath%id%
            SmartPagingFilePath = $%id%SmartPagingFilePath%id% }
        foreach ($key in $paths.Keys) { if (-not [string]::IsNullOrEmpty($paths[$key])) { $params[$key] = $paths[$key] } }
    } else {
        $params.DestinationStoragePath = $%id%DestinationPath%id%
    }
    Move-VMStorage @params
    $msg = "Moved the storage of the virtual machine $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not move the storage of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
