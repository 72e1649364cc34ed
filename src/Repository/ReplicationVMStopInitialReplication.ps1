# Stops the initial replication in progress of the virtual machine VMName of this Hyper-V host
# (Stop-VMInitialReplication); it can be started again later.
try {
    $name = $%id%VMName%id%
    Stop-VMInitialReplication -VMName $name -ErrorAction Stop
    $state = (Get-VMReplication -VMName $name -ErrorAction Stop).ReplicationState
    $msg = "Stopped the initial replication of the virtual machine $name, now $state"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not stop the initial replication of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
