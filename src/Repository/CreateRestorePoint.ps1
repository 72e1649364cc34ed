# Creates a System Restore point named Description, of the type RestorePointType
# (APPLICATION_INSTALL, APPLICATION_UNINSTALL, DEVICE_DRIVER_INSTALL, MODIFY_SETTINGS or
# CANCELLED_OPERATION), with Checkpoint-Computer.
try {
    Checkpoint-Computer -Description $%id%Description%id% -RestorePointType $%id%RestorePointType%id% -ErrorAction Stop
    $msg = 'Created the restore point ' + $%id%Description%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not create the restore point ' + $%id%Description%id% + ': ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
