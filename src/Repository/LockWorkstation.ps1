# Locks the workstation (rundll32.exe user32.dll,LockWorkStation). LockWorkstation.cs writes this
# script to a file and starts it with powershell.exe, in the logged-on user's session when the agent
# runs as SYSTEM (ApplicationLoader); it replaces $%id%LogFile%id% with the log file it waits for.
# What the script writes there (or to its output) becomes ResultString, its exit code Result.
# No Log() here: the script runs outside the engine. Windows only.
try {
    rundll32.exe 'user32.dll,LockWorkStation'
    if ($LASTEXITCODE -ne 0) { throw ('rundll32.exe exited with ' + $LASTEXITCODE) }
    $text = 'Success'
    $code = 0
} catch {
    $text = 'LockWorkstation failed: ' + $_.Exception.Message
    $code = 1
}
Set-Content -LiteralPath $%id%LogFile%id% -Value $text
$text
exit $code
