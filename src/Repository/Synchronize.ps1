# Synchronizes the domain controller DC with its replication partners (Sync-ADObject from each
# partner), for the partition NamingContext or, with AllNCs True, for all its partitions. The
# partners are those of its site (SyncServers ThisSite), all of them (All), or those named in the
# comma-separated list SyncServers. With AbortSync True the first failure stops the rest.
try {
    $dc = Get-ADDomainController -Identity $%id%DC%id% -ErrorAction Stop
    $partition = if ($%id%AllNCs%id% -eq 'True') { '*' } else { ([string]$%id%NamingContext%id%).Trim() }
    if (-not $partition) { $partition = (Get-ADDomain -ErrorAction Stop).DistinguishedName }
    $servers = [string]$%id%SyncServers%id%
    $names = @($servers.Split(',') | ForEach-Object { $_.Trim() } | Where-Object { $_ })
    $results = @()
    foreach ($link in Get-ADReplicationPartnerMetadata -Target $dc.HostName -Partition $partition -ErrorAction Stop) {
        $partner = Get-ADDomainController -Identity ($link.Partner -replace '^CN=NTDS Settings,CN=([^,]+),.*$', '$1') -ErrorAction Stop
        if ($servers -eq 'ThisSite' -and $partner.Site -ne $dc.Site) { continue }
        if ($servers -and $servers -ne 'ThisSite' -and $servers -ne 'All' -and -not ($names | Where-Object { $_ -eq $partner.Name -or $_ -eq $partner.HostName -or $_ -eq $partner.IPv4Address })) { continue }
        $outcome = 'Success'
        try { Sync-ADObject -Object $link.Partition -Source $partner.HostName -Destination $dc.HostName -ErrorAction Stop } catch { $outcome = $_.Exception.Message }
        $results += [PSCustomObject]@{ Server = $dc.HostName; Partner = $partner.HostName; Partition = $link.Partition; Result = $outcome }
        if ($outcome -ne 'Success' -and $%id%AbortSync%id% -eq 'True') { break }
    }
    $%id%SyncResults%id% = $results
    $failed = @($results | Where-Object { $_.Result -ne 'Success' })
    if ($failed.Count -gt 0) { throw ("synchronizing from " + (($failed | ForEach-Object { $_.Partner + ': ' + $_.Result }) -join '; ') + " failed") }
    $msg = "Synchronized " + $dc.HostName + " with " + $results.Count + " partner links"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not synchronize " + $%id%DC%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
