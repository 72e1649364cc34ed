# Sends SSHCommand to the device in the open SSH session and reads its answer up to the text
# SSHOutputExpect, or up to its prompt when that is empty. The step has no Result: a failure is
# logged.
try {
    $session = $global:SSHSession
    if (-not $session) { throw 'No SSH session is open.' }
    $expect = $%id%SSHOutputExpect%id%
    $pattern = if ([string]::IsNullOrEmpty($expect)) { $session.ExpectPattern } else { [regex]::Escape($expect) }
    $session.Send($%id%SSHCommand%id%)
    $%id%SSHOutput%id% = $session.ReadUntil($pattern)
    $msg = 'Sent ' + $%id%SSHCommand%id%
    Log(2, $msg)
} catch {
    $err = $_.Exception
    while ($err.InnerException) { $err = $err.InnerException }
    $msg = 'Could not send ' + $%id%SSHCommand%id% + ': ' + $err.Message
    Log(3, $msg)
}
