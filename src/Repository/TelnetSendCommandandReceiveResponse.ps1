# Sends TelnetCommand to the device in the open telnet session and reads its answer up to the text
# Expect, or up to its prompt when that is empty.
try {
    $session = $global:TelnetSession
    if (-not $session) { throw 'No telnet session is open.' }
    $expect = $%id%Expect%id%
    $pattern = if ([string]::IsNullOrEmpty($expect)) { $session.Prompt } else { [regex]::Escape($expect) }
    $session.Send($%id%TelnetCommand%id%)
    $%id%TelnetOutput%id% = $session.ReadUntil($pattern)
    $msg = 'Sent ' + $%id%TelnetCommand%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $err = $_.Exception
    while ($err.InnerException) { $err = $err.InnerException }
    $msg = 'Could not send ' + $%id%TelnetCommand%id% + ': ' + $err.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
