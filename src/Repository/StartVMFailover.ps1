# Starts the failover of the virtual machine VMName of this Hyper-V host (Start-VMFailover): a
# primary VM (turned off) is prepared for a planned failover, its last changes sent to its
# replica; a replica VM is failed over, to be started here.
try {
    $name = $%id%VMName%id%
    $replication = Get-VMReplication -VMName $name -ErrorAction Stop
    if ([string]$replication.ReplicationMode -eq 'Primary') { Start-VMFailover -VMName $name -Prepare -ErrorAction Stop }
    else { Start-VMFailover -VMName $name -ErrorAction Stop }
    $state = (Get-VMReplication -VMName $name -ErrorAction Stop).ReplicationState
    $msg = "Started the failover of the " + $replication.ReplicationMode + " virtual machine $name, now $state"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not start the failover of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
