# The networks this Hyper-V host takes for live migration (Get-VMMigrationNetwork), only those of
# the subnet MigSubnet (wildcards allowed) and of the priority NetPriority when given, and their
# number.
try {
    $params = @{ ErrorAction = 'Stop' }
    if (-not [string]::IsNullOrEmpty($%id%MigSubnet%id%)) { $params.Subnet = $%id%MigSubnet%id% }
    if (-not [string]::IsNullOrEmpty([string]$%id%NetPriority%id%)) { $params.Priority = [uint32][double]$%id%NetPriority%id% }
    $networks = @(Get-VMMigrationNetwork @params)
    $%id%MigrationNetworks%id% = $networks
    $%id%MigrationNetworksCount%id% = $networks.Count
    $msg = "Found " + $networks.Count + " migration networks"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the migration networks: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
