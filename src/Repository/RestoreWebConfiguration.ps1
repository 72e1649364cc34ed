# Restores the IIS configuration from the backup BackupName (Restore-WebConfiguration of
# WebAdministration). Run in the child PowerShell (Vista or later) it hands Result and
# ResultString back in one Hashtable.
try {
    Restore-WebConfiguration -Name $%id%BackupName%id% -ErrorAction Stop
    $%id%ResultString%id% = "Restored the IIS configuration from the backup " + $%id%BackupName%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not restore the IIS configuration from the backup " + $%id%BackupName%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
if ($Host.Name -ne 'AgentHost') { @{ Result = $%id%Result%id%; ResultString = $%id%ResultString%id% } }
