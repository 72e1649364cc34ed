# Ends the open SSH session: sends exit to the device, waits until it closes the shell (10 seconds
# at most), keeps what it said last (SSHOutput) and disconnects.
try {
    $session = $global:SSHSession
    if (-not $session) { throw 'No SSH session is open.' }
    $global:SSHSession = $null
    try {
        $session.Shell.WriteLine('exit')
        $deadline = (Get-Date).AddSeconds(10)
        while ($session.Shell.CanWrite -and (Get-Date) -lt $deadline) { Start-Sleep -Milliseconds 50 }
        $%id%SSHOutput%id% = $session.Shell.Read() -replace '\e\[[0-9;?]*[A-Za-z]|\r', ''
    } finally {
        $session.Client.Dispose()
    }
    Log(2, 'Closed the SSH session')
    $%id%Result%id% = 0
} catch {
    $err = $_.Exception
    while ($err.InnerException) { $err = $err.InnerException }
    $msg = 'Could not close the SSH session: ' + $err.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
