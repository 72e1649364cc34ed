# The inbound replication queue (Get-ADReplicationQueueOperation) of the domain controllers chosen
# by DSAType: Local, the one this computer uses; Site, those of the comma-separated sites DSAList;
# DC, those named in DSAList; All, every one.
try {
    $list = @(([string]$%id%DSAList%id%).Split(',') | ForEach-Object { $_.Trim() } | Where-Object { $_ })
    $dcs = @(switch ([string]$%id%DSAType%id%) {
        'Site' { foreach ($site in $list) { $in = @(Get-ADDomainController -Filter "Site -eq '$site'" -ErrorAction Stop); if (-not $in) { throw "No domain controller is in the site $site" }; $in } }
        'DC' { foreach ($dc in $list) { Get-ADDomainController -Identity $dc -ErrorAction Stop } }
        'All' { Get-ADDomainController -Filter * -ErrorAction Stop }
        default { Get-ADDomainController -Discover -ErrorAction Stop }
    })
    $%id%QueueResults%id% = @($dcs | ForEach-Object { Get-ADReplicationQueueOperation -Server $_.HostName -ErrorAction Stop } | ForEach-Object {
        [PSCustomObject]@{ Server = $_.Server; Partner = ($_.Partner -replace '^CN=NTDS Settings,CN=([^,]+),.*$', '$1'); Partition = $_.Partition
            OperationType = [string]$_.OperationType; EnqueueTime = $_.EnqueueTime }
    })
    $msg = "The inbound queues of " + $dcs.Count + " domain controllers hold " + $%id%QueueResults%id%.Count + " operations"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not read the inbound replication queue: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
