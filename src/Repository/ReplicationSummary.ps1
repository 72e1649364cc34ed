# A summary of replication (Get-ADReplicationPartnerMetadata over the domain) for the domain
# controllers chosen by DSAType (All: every one; Site: those of the comma-separated sites DSAList;
# DC: those named in DSAList): for each as a source and as a destination, as Replicates asks
# (BOTH, SOURCE or DEST), the links it takes part in, how many failed last time and the longest
# time since a success (days.hours:minutes); with ErrorsOnly True only those with failures.
try {
    $list = @(([string]$%id%DSAList%id%).Split(',') | ForEach-Object { $_.Trim() } | Where-Object { $_ })
    $all = @(Get-ADDomainController -Filter * -ErrorAction Stop)
    $dcs = @(switch ([string]$%id%DSAType%id%) {
        'Site' { $all | Where-Object { $list -contains $_.Site } }
        'DC' { foreach ($dc in $list) { Get-ADDomainController -Identity $dc -ErrorAction Stop } }
        default { $all }
    })
    $links = @(Get-ADReplicationPartnerMetadata -Target (Get-ADDomain -ErrorAction Stop).DNSRoot -Scope Domain -Partition * -ErrorAction Stop)
    $replicates = ([string]$%id%Replicates%id%).ToUpperInvariant()
    $now = [datetime]::UtcNow
    $summary = foreach ($dc in $dcs) {
        foreach ($role in 'Source', 'Destination') {
            if ($replicates -and $replicates -ne 'BOTH' -and -not $role.ToUpperInvariant().StartsWith($replicates)) { continue }
            $mine = @($links | Where-Object { $(if ($role -eq 'Destination') { $_.Server -eq $dc.HostName } else { $_.Partner -eq $dc.NTDSSettingsObjectDN }) })
            if ($mine.Count -eq 0) { continue }
            $oldest = ($mine | ForEach-Object { [datetime]$_.LastReplicationSuccess } | Measure-Object -Minimum).Minimum
            [PSCustomObject]@{ Server = $dc.Name; Role = $role; Fails = @($mine | Where-Object { $_.LastReplicationResult -ne 0 }).Count; Total = $mine.Count
                LargestDelta = ($now - $oldest.ToUniversalTime()).ToString('d\.hh\:mm') }
        }
    }
    $%id%RepSumm%id% = @($summary | Where-Object { $%id%ErrorsOnly%id% -ne 'True' -or $_.Fails -gt 0 })
    $msg = "Summarised the replication of " + $dcs.Count + " domain controllers"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not summarise the replication: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
