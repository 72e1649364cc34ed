# Backs up the IIS configuration under the name BackupName (Backup-WebConfiguration of
# WebAdministration). Run in the child PowerShell (Vista or later) it hands Result and
# ResultString back in one Hashtable.
try {
    Backup-WebConfiguration -Name $%id%BackupName%id% -ErrorAction Stop | Out-Null
    $%id%ResultString%id% = "Backed up the IIS configuration as " + $%id%BackupName%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not back up the IIS configuration as " + $%id%BackupName%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
if ($Host.Name -ne 'AgentHost') { @{ Result = $%id%Result%id%; ResultString = $%id%ResultString%id% } }
