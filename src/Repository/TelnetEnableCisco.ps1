# Enters the device's privileged mode in the open telnet session: sends enable (or
# EnableCommandNameOverride), answers its password prompt with EnablePassword and reads up to the
# next prompt, which must be the privileged one (name#).
try {
    $session = $global:TelnetSession
    if (-not $session) { throw 'No telnet session is open.' }
    $command = $%id%EnableCommandNameOverride%id%
    if ([string]::IsNullOrEmpty($command)) { $command = 'enable' }
    $session.Send($command)
    $text = $session.ReadUntil('[Pp]assword: ?$|' + $session.Prompt)
    if ($text -match 'assword: ?$') {
        $session.Send($%id%EnablePassword%id%)
        $text += $session.ReadUntil($session.Prompt)
    }
    $%id%TelnetOutput%id% = $text
    $lines = @($text -split "\n" | Select-Object -Skip 1 | Select-Object -SkipLast 1 | Where-Object { $_.Trim() -and $_ -notmatch 'assword:' })
    if ($text -notmatch '# ?$') { throw [PolicyExecutor.TelnetException]::new('The device stayed in user mode: ' + ($lines -join ' ')) }
    $msg = 'Entered privileged mode with ' + $command
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $err = $_.Exception
    while ($err.InnerException) { $err = $err.InnerException }
    $msg = 'Could not enter privileged mode: ' + $err.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
