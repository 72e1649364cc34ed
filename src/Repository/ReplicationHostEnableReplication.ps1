# Makes this Hyper-V host a Replica server (Set-VMReplicationServer): it receives replication by
# Kerberos (HTTP), keeps replicas in DefaultReplicationLocalPath by default and, when
# AllowReplicationFromAnyServer is given, accepts replication from any primary server or only
# from those it authorizes.
try {
    $path = $%id%DefaultReplicationLocalPath%id%
    $params = @{ ReplicationEnabled = $true; AllowedAuthenticationType = 'Kerberos'; DefaultStorageLocation = $path; ErrorAction = 'Stop' }
    $any = [string]$%id%AllowReplicationFromAnyServer%id%
    if ($any -ne '') { $params.ReplicationAllowedFromAnyServer = $any -eq 'True' }
    Set-VMReplicationServer @params
    $server = Get-VMReplicationServer -ErrorAction Stop
    $msg = "Enabled replication to this host, storage " + $server.DefaultStorageLocation + ", from any server: " + $server.ReplicationAllowedFromAnyServer
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not enable replication to this host: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
