# Removes replication authorization entries of this Hyper-V host
# (Remove-VMReplicationAuthorizationEntry): all of them when RemoveAllEntries is True, otherwise
# those of the trust group SrvTrustName when UsePrimaryServerorTrustGroupName names the trust
# group, or the entry of the primary server SrvTrustName.
try {
    $name = $%id%SrvTrustName%id%
    if ($%id%RemoveAllEntries%id% -eq 'True') {
        $entries = @(Get-VMReplicationAuthorizationEntry -ErrorAction Stop)
        foreach ($entry in $entries) { Remove-VMReplicationAuthorizationEntry -AllowedPrimaryServer $entry.AllowedPrimaryServer -Confirm:$false -ErrorAction Stop }
        $msg = "Removed all " + $entries.Count + " replication authorization entries"
    } elseif ($%id%UsePrimaryServerorTrustGroupName%id% -like '*Trust*') {
        Remove-VMReplicationAuthorizationEntry -TrustGroup $name -Confirm:$false -ErrorAction Stop
        $msg = "Removed the replication authorization entries of the trust group $name"
    } else {
        Remove-VMReplicationAuthorizationEntry -AllowedPrimaryServer $name -Confirm:$false -ErrorAction Stop
        $msg = "Removed the replication authorization entry of the primary server $name"
    }
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not remove the replication authorization entries " + $%id%SrvTrustName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
