# Replicates the virtual machine VMName of this Hyper-V host to the Replica server ReplicaServer on
# the port ReplicaServerPort by Kerberos (HTTP) (Enable-VMReplication); the switches set
# compression, proxy bypass, write order across disks, the host's KVP items and automatic
# resynchronization. The initial replication is started apart.
try {
    $name = $%id%VMName%id%
    $server = $%id%ReplicaServer%id%
    Enable-VMReplication -VMName $name -ReplicaServerName $server -ReplicaServerPort ([int]$%id%ReplicaServerPort%id%) -AuthenticationType Kerberos `
        -CompressionEnabled ($%id%CompressionEnabled%id% -eq 'True') -BypassProxyServer ($%id%BypassProxyServer%id% -eq 'True') `
        -EnableWriteOrderPreservationAcrossDisks ($%id%EnableWritePreservationAcrossDisks%id% -eq 'True') `
        -ReplicateHostKvpItems ($%id%ReplicateHostKvpItems%id% -eq 'True') -AutoResynchronizeEnabled ($%id%AutoResynchronizationIfRequired%id% -eq 'True') -ErrorAction Stop
    $state = (Get-VMReplication -VMName $name -ErrorAction Stop).ReplicationState
    $msg = "Enabled the replication of the virtual machine $name to $server, now $state"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not enable the replication of the virtual machine " + $%id%VMName%id% + " to " + $%id%ReplicaServer%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
