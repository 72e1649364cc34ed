# Turns System Restore on for Drive (e.g. C:\) with Enable-ComputerRestore.
try {
    Enable-ComputerRestore -Drive $%id%Drive%id% -ErrorAction Stop
    $msg = 'Turned System Restore on for ' + $%id%Drive%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not turn System Restore on for ' + $%id%Drive%id% + ': ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
