# Stops the process with the given PID, or else every process with the given name (a trailing
# .exe is dropped); Force stops it without asking.
try {
    $force = ($%id%Force%id% -eq 'True')
    if (-not [string]::IsNullOrWhiteSpace($%id%PID%id%)) {
        $procs = @(Get-Process -Id ([int]$%id%PID%id%) -ErrorAction Stop)
    } elseif (-not [string]::IsNullOrWhiteSpace($%id%Process%id%)) {
        $procs = @(Get-Process -Name ($%id%Process%id% -replace '\.exe$', '') -ErrorAction Stop)
    } else {
        throw 'Neither a process name nor a PID was given'
    }
    $procs | Stop-Process -Force:$force -ErrorAction Stop
    $msg = 'Stopped ' + (($procs | ForEach-Object { $_.ProcessName + ' PID ' + $_.Id }) -join ', ')
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not stop the process: ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
