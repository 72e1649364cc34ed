# Removes the replication of the virtual machine VMName of this Hyper-V host (Remove-VMReplication);
# the VM itself stays, and so does its replica on the Replica server.
try {
    $name = $%id%VMName%id%
    Remove-VMReplication -VMName $name -Confirm:$false -ErrorAction Stop
    $msg = "Removed the replication of the virtual machine $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not remove the replication of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
