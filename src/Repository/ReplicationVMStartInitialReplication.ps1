# Starts the initial replication of the virtual machine VMName of this Hyper-V host over the
# network (Start-VMInitialReplication): its virtual hard disks are sent to its replica.
try {
    $name = $%id%VMName%id%
    Start-VMInitialReplication -VMName $name -ErrorAction Stop
    $state = (Get-VMReplication -VMName $name -ErrorAction Stop).ReplicationState
    $msg = "Started the initial replication of the virtual machine $name, now $state"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not start the initial replication of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
