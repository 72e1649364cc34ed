# Puts this computer to sleep (rundll32.exe powrprof.dll,SetSuspendState 0,1,0: suspend, not
# hibernate).
try {
    $out = @(rundll32.exe 'powrprof.dll,SetSuspendState' '0,1,0' 2>&1 | ForEach-Object { [string]$_ })
    if ($LASTEXITCODE -ne 0) { throw ($out -join ' ') }
    $msg = 'Suspending the workstation'
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not suspend the workstation: ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
