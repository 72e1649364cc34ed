# Restores this computer to the System Restore point numbered Sequence (Restore-Computer); the
# computer restarts to complete it.
try {
    if ([string]::IsNullOrEmpty([string]$%id%Sequence%id%)) { throw 'No restore point number was given' }
    Restore-Computer -RestorePoint ([int][double]$%id%Sequence%id%) -ErrorAction Stop
    $msg = 'Restoring the computer to restore point ' + $%id%Sequence%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not restore the computer to restore point ' + $%id%Sequence%id% + ': ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
