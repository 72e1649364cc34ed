# Changes the live migration network MigSubnet of this Hyper-V host (Set-VMMigrationNetwork): its
# priority to NewPriority and/or its subnet to NewMigSubnet, whichever is given.
try {
    $subnet = $%id%MigSubnet%id%
    $params = @{ Subnet = $subnet; ErrorAction = 'Stop' }
    if (-not [string]::IsNullOrEmpty([string]$%id%NewPriority%id%)) { $params.NewPriority = [uint32][double]$%id%NewPriority%id% }
    if (-not [string]::IsNullOrEmpty($%id%NewMigSubnet%id%)) { $params.NewSubnet = $%id%NewMigSubnet%id% }
    if ($params.Count -eq 2) { throw "Neither a new priority nor a new subnet was given" }
    Set-VMMigrationNetwork @params
    $msg = "Changed the migration network " + $subnet + ": " + (@($params.Keys | Where-Object { $_ -like 'New*' } | ForEach-Object { $_ + " " + $params[$_] }) -join ', ')
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not change the migration network " + $%id%MigSubnet%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
