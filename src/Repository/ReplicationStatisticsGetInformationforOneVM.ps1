# The replication statistics of the virtual machine VMName of this Hyper-V host
# (Measure-VMReplication): its state and health, its last replication (left unset when it never
# replicated), the bytes waiting to be sent and the number of missed replications.
try {
    $name = $%id%VMName%id%
    $measure = Measure-VMReplication -VMName $name -ErrorAction Stop
    $%id%VirtualMachineName%id% = $measure.VMName
    $%id%ReplicationState%id% = [string]$measure.ReplicationState
    $%id%ReplicationHealth%id% = [string]$measure.ReplicationHealth
    if ($measure.LastReplicationTime) { $%id%LastReplicationTime%id% = $measure.LastReplicationTime }
    $%id%PendingReplicationSize%id% = $measure.PendingReplicationSize
    $%id%MissedReplicationCount%id% = $measure.MissedReplicationCount
    $msg = "The replication of the virtual machine $name is " + $measure.ReplicationState + ", " + $measure.PendingReplicationSize + " bytes pending"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not read the replication statistics of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
