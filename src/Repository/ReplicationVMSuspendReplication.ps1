# Suspends the replication of the virtual machine VMName of this Hyper-V host, or of every VM that
# is replicating when SuspendForAllVMS is True (Suspend-VMReplication); changes are kept and sent
# when it resumes.
try {
    $names = if ($%id%SuspendForAllVMS%id% -eq 'True') {
        @(Get-VMReplication -ErrorAction Stop | Where-Object { [string]$_.ReplicationState -eq 'Replicating' } | ForEach-Object { $_.VMName })
    } else { @($%id%VMName%id%) }
    foreach ($name in $names) { Suspend-VMReplication -VMName $name -ErrorAction Stop }
    $msg = "Suspended the replication of " + $names.Count + " virtual machines: " + ($names -join ', ')
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not suspend the replication of " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
