# Turns System Restore off for Drive (e.g. C:\) with Disable-ComputerRestore.
try {
    Disable-ComputerRestore -Drive $%id%Drive%id% -ErrorAction Stop
    $msg = 'Turned System Restore off for ' + $%id%Drive%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not turn System Restore off for ' + $%id%Drive%id% + ': ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
