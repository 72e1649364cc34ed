# The replication statistics of every replicated virtual machine of this Hyper-V host
# (Measure-VMReplication), and their number.
try {
    $measures = @(Measure-VMReplication -ErrorAction Stop)
    $%id%ReplicationMeasure%id% = $measures
    $%id%ReplicationRowCount%id% = $measures.Count
    $msg = "Read the replication statistics of " + $measures.Count + " virtual machines"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not read the replication statistics: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
