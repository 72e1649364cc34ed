# Clears every classic event log of ComputerName (Get-EventLog -List, Clear-EventLog).
try {
    $computer = $%id%ComputerName%id%
    if ([string]::IsNullOrEmpty($computer)) { $computer = '.' }
    $logs = @(Get-EventLog -List -ComputerName $computer -ErrorAction Stop)
    foreach ($log in $logs) {
        Clear-EventLog -LogName $log.Log -ComputerName $computer -ErrorAction Stop
    }
    $msg = "Cleared the event logs " + (($logs | ForEach-Object { $_.Log }) -join ', ') + " of " + $computer
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not clear the event logs of " + $%id%ComputerName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
