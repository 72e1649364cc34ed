# Sets the device's screen length (lines shown before it pauses, 0 for none) in the open SSH
# session: "terminal length Length" when SetTermLenorPagerLen is Terminal, "terminal pager Length"
# when it is Pager. The step has no Result: a failure, or an answer the device marks with %, is
# logged.
try {
    $session = $global:SSHSession
    if (-not $session) { throw 'No SSH session is open.' }
    $command = $(if ($%id%SetTermLenorPagerLen%id% -eq 'Pager') { 'terminal pager ' } else { 'terminal length ' }) + [int][double]$%id%Length%id%
    $session.Send($command)
    $text = $session.ReadUntil($session.ExpectPattern)
    $%id%SSHOutput%id% = $text
    $refused = @($text -split "\n" | Where-Object { $_ -like '%*' })
    if ($refused) { throw [PolicyExecutor.TerminalException]::new($refused -join ' ') }
    $msg = 'Sent ' + $command
    Log(2, $msg)
} catch {
    $err = $_.Exception
    while ($err.InnerException) { $err = $err.InnerException }
    $msg = 'Could not set the terminal length: ' + $err.Message
    Log(3, $msg)
}
