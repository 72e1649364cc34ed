# Deletes the classic event log LogName of Computer, with its sources (Remove-EventLog).
try {
    $computer = $%id%Computer%id%
    if ([string]::IsNullOrEmpty($computer)) { $computer = '.' }
    $logName = $%id%LogName%id%
    Remove-EventLog -LogName $logName -ComputerName $computer -ErrorAction Stop
    $msg = "Removed the event log " + $logName + " of " + $computer
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not remove the event log " + $%id%LogName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
