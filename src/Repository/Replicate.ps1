# Replicates the partition NamingContext (the domain's when empty) from the domain controller
# SrcDC to the domain controllers chosen by DSAType (All: every other one; Site: those of the
# comma-separated sites DSAList; DC: those named in DSAList) (Sync-ADObject); one result for each.
try {
    $list = @(([string]$%id%DSAList%id%).Split(',') | ForEach-Object { $_.Trim() } | Where-Object { $_ })
    $source = Get-ADDomainController -Identity $%id%SrcDC%id% -ErrorAction Stop
    $dcs = @(switch ([string]$%id%DSAType%id%) {
        'Site' { foreach ($site in $list) { $in = @(Get-ADDomainController -Filter "Site -eq '$site'" -ErrorAction Stop); if (-not $in) { throw "No domain controller is in the site $site" }; $in } }
        'DC' { foreach ($dc in $list) { Get-ADDomainController -Identity $dc -ErrorAction Stop } }
        default { Get-ADDomainController -Filter * -ErrorAction Stop }
    }) | Where-Object { $_.HostName -ne $source.HostName }
    $nc = ([string]$%id%NamingContext%id%).Trim()
    if (-not $nc) { $nc = (Get-ADDomain -ErrorAction Stop).DistinguishedName }
    $results = @(foreach ($dc in $dcs) {
        $outcome = 'Success'
        try { Sync-ADObject -Object $nc -Source $source.HostName -Destination $dc.HostName -ErrorAction Stop } catch { $outcome = $_.Exception.Message }
        [PSCustomObject]@{ Destination = $dc.HostName; Source = $source.HostName; Partition = $nc; Result = $outcome }
    })
    $%id%ReplicationResults%id% = $results
    $failed = @($results | Where-Object { $_.Result -ne 'Success' })
    if ($failed.Count -gt 0) { throw ("replication to " + (($failed | ForEach-Object { $_.Destination + ': ' + $_.Result }) -join '; ') + " failed") }
    $msg = "Replicated $nc from " + $source.HostName + " to " + $results.Count + " domain controllers"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not replicate from " + $%id%SrcDC%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
