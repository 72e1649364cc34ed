# Sends the commands of the semicolon-delimited SSHCommandSet to the device in the open SSH
# session, one at a time, reading its answer up to its prompt after each; SSHOutput holds them all.
try {
    $session = $global:SSHSession
    if (-not $session) { throw 'No SSH session is open.' }
    $text = ''
    foreach ($command in ($%id%SSHCommandSet%id% -split ';' | ForEach-Object { $_.Trim() } | Where-Object { $_ })) {
        $session.Send($command)
        $text += $session.ReadUntil($session.ExpectPattern)
    }
    $%id%SSHOutput%id% = $text
    $msg = 'Sent the commands ' + $%id%SSHCommandSet%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $err = $_.Exception
    while ($err.InnerException) { $err = $err.InnerException }
    $msg = 'Could not send the commands ' + $%id%SSHCommandSet%id% + ': ' + $err.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
