# Sets the device's screen length (lines shown before it pauses, 0 for none) in the open telnet
# session: "terminal pager Length" when SetTermLenorPagerLen is Pager, "terminal length Length"
# when it is Terminal. An answer the device marks with % fails the step.
try {
    $session = $global:TelnetSession
    if (-not $session) { throw 'No telnet session is open.' }
    $command = $(if ($%id%SetTermLenorPagerLen%id% -eq 'Pager') { 'terminal pager ' } else { 'terminal length ' }) + [int][double]$%id%Length%id%
    $session.Send($command)
    $text = $session.ReadUntil($session.Prompt)
    $%id%TelnetOutput%id% = $text
    $refused = @($text -split "\n" | Where-Object { $_ -like '%*' })
    if ($refused) { throw [PolicyExecutor.TelnetException]::new($refused -join ' ') }
    $msg = 'Sent ' + $command
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $err = $_.Exception
    while ($err.InnerException) { $err = $err.InnerException }
    $msg = 'Could not set the terminal length: ' + $err.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
