# Removes the IIS configuration backup BackupName (Remove-WebConfigurationBackup of
# WebAdministration). Run in the child PowerShell (Vista or later) it hands Result and
# ResultString back in one Hashtable.
try {
    Remove-WebConfigurationBackup -Name $%id%BackupName%id% -ErrorAction Stop
    $%id%ResultString%id% = "Removed the IIS configuration backup " + $%id%BackupName%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not remove the IIS configuration backup " + $%id%BackupName%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
if ($Host.Name -ne 'AgentHost') { @{ Result = $%id%Result%id%; ResultString = $%id%ResultString%id% } }
