# Imports the virtual machine whose exported configuration file is VMFilePath (Import-VM). Clone
# True imports a copy with a new Id. Given VHDPath, SnapshotPath or SmartPagingFilePath, its files
# are copied there (its virtual hard disks into VHDPath), the rest to the host's default folders;
# otherwise it is registered where it lies. VhdSourcePath names the folder of its exported disks.
try {
    $file = $%id%VMFilePath%id%
    $params = @{ Path = $file; ErrorAction = 'Stop' }
    $copyTo = @{ VhdDestinationPath = $%id%VHDPath%id%; SnapshotFilePath = $%id%SnapshotPath%id%; SmartPagingFilePath = $%id%SmartPagingFilePath%id% }
    foreach ($key in $copyTo.Keys) {
        if (-not [string]::IsNullOrEmpty($copyTo[$key])) { $params[$key] = $copyTo[$key]; $params.Copy = $true }
    }
    $source = $%id%VhdSourcePath%id%
    if (-not [string]::IsNullOrEmpty($source)) { $params.VhdSourcePath = $source }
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
