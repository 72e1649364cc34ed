# Resets the replication statistics of the virtual machine VMName of this Hyper-V host, or of every
# replicated VM when ResetStatsforAllVMS is True (Reset-VMReplicationStatistics).
try {
    $names = if ($%id%ResetStatsforAllVMS%id% -eq 'True') { @(Get-VMReplication -ErrorAction Stop | ForEach-Object { $_.VMName }) } else { @($%id%VMName%id%) }
    if ($names.Count) { Reset-VMReplicationStatistics -VMName $names -ErrorAction Stop }
    $msg = "Reset the replication statistics of " + $names.Count + " virtual machines: " + ($names -join ', ')
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not reset the replication statistics of " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
