# Completes the failover of the replica virtual machine VMName of this Hyper-V host
# (Complete-VMFailover): the VM keeps its present state and its recovery points are removed.
try {
    $name = $%id%VMName%id%
    Complete-VMFailover -VMName $name -Confirm:$false -ErrorAction Stop
    $state = (Get-VMReplication -VMName $name -ErrorAction Stop).ReplicationState
    $msg = "Completed the failover of the virtual machine $name, now $state"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not complete the failover of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
