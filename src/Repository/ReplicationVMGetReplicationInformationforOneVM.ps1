# The replication of the virtual machine VMName of this Hyper-V host (Get-VMReplication): its
# state, health, mode (Primary or Replica), primary and Replica servers, port and authentication.
try {
    $name = $%id%VMName%id%
    $replication = Get-VMReplication -VMName $name -ErrorAction Stop
    $%id%ReplicationState%id% = [string]$replication.ReplicationState
    $%id%ReplicationHealth%id% = [string]$replication.ReplicationHealth
    $%id%ReplicationMode%id% = [string]$replication.ReplicationMode
    $%id%PrimaryServerName%id% = $replication.PrimaryServerName
    $%id%ReplicaServerName%id% = $replication.ReplicaServerName
    $%id%ReplicaServerPort%id% = $replication.ReplicaServerPort
    $%id%AuthenticationType%id% = [string]$replication.AuthenticationType
    $msg = "The replication of the virtual machine $name is " + $replication.ReplicationState + ", health " + $replication.ReplicationHealth
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not read the replication of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
