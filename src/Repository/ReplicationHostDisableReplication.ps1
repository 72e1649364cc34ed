# Stops this Hyper-V host from receiving replication as a Replica server (Set-VMReplicationServer).
try {
    Set-VMReplicationServer -ReplicationEnabled $false -ErrorAction Stop
    $msg = "Disabled replication to this host"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not disable replication to this host: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
