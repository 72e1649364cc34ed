# Sends the commands of the semicolon-delimited TelnetCommandSet to the device in the open telnet
# session, one at a time, reading its answer up to its prompt after each; TelnetOutput holds them
# all.
try {
    $session = $global:TelnetSession
    if (-not $session) { throw 'No telnet session is open.' }
    $text = ''
    foreach ($command in ($%id%TelnetCommandSet%id% -split ';' | ForEach-Object { $_.Trim() } | Where-Object { $_ })) {
        $session.Send($command)
        $text += $session.ReadUntil($session.Prompt)
    }
    $%id%TelnetOutput%id% = $text
    $msg = 'Sent the commands ' + $%id%TelnetCommandSet%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $err = $_.Exception
    while ($err.InnerException) { $err = $err.InnerException }
    $msg = 'Could not send the commands ' + $%id%TelnetCommandSet%id% + ': ' + $err.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
