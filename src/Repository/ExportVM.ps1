# Exports the virtual machine VMName, or every virtual machine of this Hyper-V host when ExportAll
# is True, to the folder ExportPath (Export-VM): each into <ExportPath>/<VM name>, its
# configuration and its virtual hard disks.
try {
    Import-Module Hyper-V -ErrorAction Stop
    $path = $%id%ExportPath%id%
    if ($%id%ExportAll%id% -eq 'True') {
        $names = @((Get-VM -ErrorAction Stop).Name)
    } else {
        $names = @($%id%VMName%id%)
    }
    foreach ($name in $names) { Export-VM -Name $name -Path $path -ErrorAction Stop }
    $msg = "Exported the virtual machines " + ($names -join ', ') + " to $path"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not export to " + $%id%ExportPath%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
