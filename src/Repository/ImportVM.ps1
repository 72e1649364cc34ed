# Imports the virtual machine whose exported configuration file is VMFilePath (Import-VM). With
# Clone True, or given VHDPath, SnapshotPath, SmartPagingFilePath or VhdSourcePath (the folder of
# its exported disks), it is imported as a copy: its virtual hard disks into VHDPath, its
# snapshots and smart paging file into the others, the rest into the host's default folders; with
# Clone True the copy gets a new Id. Otherwise it is registered where it lies.
try {
    $file = $%id%VMFilePath%id%
    $params = @{ Path = $file; ErrorAction = 'Stop' }
    $paths = @{ VhdDestinationPath = $%id%VHDPath%id%; SnapshotFilePath = $%id%SnapshotPath%id%
        SmartPagingFilePath = $%id%SmartPagingFilePath%id%; VhdSourcePath = $%id%VhdSourcePath%id% }
    foreach ($key in $paths.Keys) {
        if (-not [string]::IsNullOrEmpty($paths[$key])) { $params[$key] = $paths[$key]; $params.Copy = $true }
    }
    if ($%id%Clone%id% -eq 'True') { $params.Copy = $true; $params.GenerateNewId = $true }
    $vm = Import-VM @params
    $msg = "Imported the virtual machine " + $vm.Name + " with the Id " + $vm.Id + " from $file"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not import the virtual machine from " + $%id%VMFilePath%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
