# Resumes the replication of the virtual machine VMName of this Hyper-V host, or of every VM whose
# replication is suspended or stopped when ResumeForAllVMS is True (Resume-VMReplication); a
# stopped replication is resumed by resynchronizing the VM with its replica.
try {
    $replications = if ($%id%ResumeForAllVMS%id% -eq 'True') {
        @(Get-VMReplication -ErrorAction Stop | Where-Object { [string]$_.ReplicationState -in 'Suspended', 'WaitingForStartResynchronize' })
    } else { @(Get-VMReplication -VMName $%id%VMName%id% -ErrorAction Stop) }
    foreach ($replication in $replications) {
        $resync = [string]$replication.ReplicationState -eq 'WaitingForStartResynchronize'
        Resume-VMReplication -VMName $replication.VMName -Resynchronize:$resync -ErrorAction Stop
    }
    $msg = "Resumed the replication of " + $replications.Count + " virtual machines: " + (@($replications.VMName) -join ', ')
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not resume the replication of " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
