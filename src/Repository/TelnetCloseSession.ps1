# Ends the open telnet session: sends exit to the device, waits until the server closes the
# connection (ReceiveTimeout at most) and closes the client.
try {
    $session = $global:TelnetSession
    if (-not $session) { throw 'No telnet session is open.' }
    $global:TelnetSession = $null
    try {
        $session.Send('exit')
        $deadline = (Get-Date).AddMilliseconds($session.Client.ReceiveTimeout)
        $buffer = [byte[]]::new(4096)
        while ((Get-Date) -lt $deadline -and -not ($session.Client.Client.Poll(50000, 'SelectRead') -and $session.Stream.Read($buffer, 0, $buffer.Length) -eq 0)) { }
    } finally {
        $session.Client.Dispose()
    }
    Log(2, 'Closed the telnet session')
    $%id%Result%id% = 0
} catch {
    $err = $_.Exception
    while ($err.InnerException) { $err = $err.InnerException }
    $msg = 'Could not close the telnet session: ' + $err.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
