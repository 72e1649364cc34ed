# Cancels the failover of the virtual machine VMName of this Hyper-V host (Stop-VMFailover): a
# prepared primary or a failed-over replica (turned off) goes back to replicating.
try {
    $name = $%id%VMName%id%
    Stop-VMFailover -VMName $name -ErrorAction Stop
    $state = (Get-VMReplication -VMName $name -ErrorAction Stop).ReplicationState
    $msg = "Stopped the failover of the virtual machine $name, now $state"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not stop the failover of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
