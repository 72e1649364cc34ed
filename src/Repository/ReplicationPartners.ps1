# The inbound replication partners (Get-ADReplicationPartnerMetadata) of the domain controllers
# chosen by DSAType (All: every one; Site: those of the comma-separated sites DSAList; DC: those
# named in DSAList) for the partition NamingContext (the domain's when empty): with ErrorsOnly
# True only those whose last replication failed.
try {
    $list = @(([string]$%id%DSAList%id%).Split(',') | ForEach-Object { $_.Trim() } | Where-Object { $_ })
    $scope = @{ Site = 'Site'; DC = 'Server' }[[string]$%id%DSAType%id%]
    if (-not $scope) { $scope = 'Domain'; $list = @((Get-ADDomain -ErrorAction Stop).DNSRoot) }
    $partition = @{}
    $nc = ([string]$%id%NamingContext%id%).Trim()
    if ($nc) { $partition.Partition = $nc }
    $links = @(Get-ADReplicationPartnerMetadata -Target $list -Scope $scope @partition -ErrorAction Stop |
        Where-Object { $%id%ErrorsOnly%id% -ne 'True' -or $_.LastReplicationResult -ne 0 })
    $%id%RepPartners%id% = @($links | ForEach-Object {
        [PSCustomObject]@{ Server = $_.Server; Partner = ($_.Partner -replace '^CN=NTDS Settings,CN=([^,]+),.*$', '$1'); Partition = $_.Partition
            LastSuccess = $_.LastReplicationSuccess; LastResult = $_.LastReplicationResult; Failures = $_.ConsecutiveReplicationFailures }
    })
    $msg = "Found " + $links.Count + " replication partners"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not read the replication partners: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
