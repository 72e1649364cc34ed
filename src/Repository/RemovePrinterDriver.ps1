# Removes the printer driver PrinterDriverName from this computer (Remove-PrinterDriver).
try {
    Remove-PrinterDriver -Name $%id%PrinterDriverName%id% -ErrorAction Stop
    $msg = "Removed the printer driver " + $%id%PrinterDriverName%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not remove the printer driver " + $%id%PrinterDriverName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
