# Changes the replication authorization entry of this Hyper-V host that has the primary server
# CurrentPrimaryServer, storage CurrentReplicaStorageLocation and trust group CurrentTrustGroupName
# (Set-VMReplicationAuthorizationEntry): its storage to NewReplicaStorageLocation and/or its trust
# group to NewTrustGroupName, whichever is given.
try {
    $server = $%id%CurrentPrimaryServer%id%
    $entry = Get-VMReplicationAuthorizationEntry -ErrorAction Stop | Where-Object { $_.AllowedPrimaryServer -eq $server -and
        $_.ReplicaStorageLocation -eq $%id%CurrentReplicaStorageLocation%id% -and $_.TrustGroup -eq $%id%CurrentTrustGroupName%id% }
    if (-not $entry) { throw ("No authorization entry has the primary server " + $server + ", storage " + $%id%CurrentReplicaStorageLocation%id% + " and trust group " + $%id%CurrentTrustGroupName%id%) }
    $params = @{ AllowedPrimaryServer = $server; ErrorAction = 'Stop' }
    if (-not [string]::IsNullOrEmpty($%id%NewReplicaStorageLocation%id%)) { $params.ReplicaStorageLocation = $%id%NewReplicaStorageLocation%id% }
    if (-not [string]::IsNullOrEmpty($%id%NewTrustGroupName%id%)) { $params.TrustGroup = $%id%NewTrustGroupName%id% }
    if ($params.Count -eq 2) { throw "Neither a new storage location nor a new trust group was given" }
    Set-VMReplicationAuthorizationEntry @params
    $msg = "Changed the authorization entry of $server" + ": " + (@($params.Keys | Where-Object { $_ -in 'ReplicaStorageLocation', 'TrustGroup' } | ForEach-Object { $_ + " " + $params[$_] }) -join ', ')
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not change the authorization entry of " + $%id%CurrentPrimaryServer%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
