# Authorizes the primary server PrimaryServer (a name, or a pattern such as *.contoso.com) to
# replicate to this Hyper-V host, its replicas kept in ReplicaStorageLocation, in the trust group
# TrustGroupName (New-VMReplicationAuthorizationEntry).
try {
    $server = $%id%PrimaryServer%id%
    $entry = New-VMReplicationAuthorizationEntry -AllowedPrimaryServer $server -ReplicaStorageLocation $%id%ReplicaStorageLocation%id% -TrustGroup $%id%TrustGroupName%id% -ErrorAction Stop
    $msg = "Authorized replication from $server into " + $entry.ReplicaStorageLocation + ", trust group " + $entry.TrustGroup
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not authorize replication from " + $%id%PrimaryServer%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
