# Stops the replication of the virtual machine VMName of this Hyper-V host, or of every VM whose
# replication is under way when StopForAllVMS is True (Stop-VMReplication); it is resumed later by
# resynchronizing the VM with its replica.
try {
    $names = if ($%id%StopForAllVMS%id% -eq 'True') {
        @(Get-VMReplication -ErrorAction Stop | Where-Object { [string]$_.ReplicationState -in 'Replicating', 'Suspended', 'Resynchronizing', 'InitialReplicationInProgress' } |
            ForEach-Object { $_.VMName })
    } else { @($%id%VMName%id%) }
    foreach ($name in $names) { Stop-VMReplication -VMName $name -Confirm:$false -ErrorAction Stop }
    $msg = "Stopped the replication of " + $names.Count + " virtual machines: " + ($names -join ', ')
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not stop the replication of " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
