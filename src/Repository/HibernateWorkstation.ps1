# Hibernates this computer (shutdown.exe /h).
try {
    $out = @(shutdown.exe /h 2>&1 | ForEach-Object { [string]$_ })
    if ($LASTEXITCODE -ne 0) { throw ($out -join ' ') }
    $msg = 'Hibernating the workstation'
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not hibernate the workstation: ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
