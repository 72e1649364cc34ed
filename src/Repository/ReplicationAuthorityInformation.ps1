# The replication authorization entries of this Hyper-V host (Get-VMReplicationAuthorizationEntry)
# of the primary server PrimaryServer and storage ReplicaStorageLocation, and of the trust group
# TrustGroupName when given (wildcards allowed, * for any), and their number.
try {
    $params = @{ AllowedPrimaryServer = $%id%PrimaryServer%id%; ReplicaStorageLocation = $%id%ReplicaStorageLocation%id%; ErrorAction = 'Stop' }
    if (-not [string]::IsNullOrEmpty($%id%TrustGroupName%id%)) { $params.TrustGroup = $%id%TrustGroupName%id% }
    $entries = @(Get-VMReplicationAuthorizationEntry @params)
    $%id%ReplAuthEntry%id% = $entries
    $%id%ReplAuthEntryRowCount%id% = $entries.Count
    $msg = "Found " + $entries.Count + " replication authorization entries"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the replication authorization entries: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
