# The replication of every virtual machine of this Hyper-V host that has one (Get-VMReplication),
# and their number.
try {
    $replications = @(Get-VMReplication -ErrorAction Stop)
    $%id%VMReplication%id% = $replications
    $%id%VMReplicationRowCount%id% = $replications.Count
    $msg = "Found " + $replications.Count + " replicated virtual machines"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the replication of the virtual machines: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
