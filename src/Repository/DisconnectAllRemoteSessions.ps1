# Disconnects every active remote desktop session of this computer (session name rdp-tcp#...), as
# quser.exe lists them, with tsdiscon.exe; the users stay logged on. Runs in the child PowerShell
# and hands back @{ Result }.
try {
    $out = @(quser.exe 2>&1 | ForEach-Object { [string]$_ })
    if ($LASTEXITCODE -ne 0 -and -not ($out -match '^No User exists')) { throw ($out -join ' ') }
    $remote = @(foreach ($line in $out | Select-Object -Skip 1) {
        if ($line -match '^[ >](\S+)\s+(rdp-tcp\S*)\s+(\d+)\s+Active\s') { @{ User = $Matches[1]; Id = $Matches[3] } }
    })
    foreach ($session in $remote) {
        $said = @(tsdiscon.exe $session.Id 2>&1 | ForEach-Object { [string]$_ })
        if ($LASTEXITCODE -ne 0) { throw ('session ' + $session.Id + ' of ' + $session.User + ': ' + ($said -join ' ')) }
    }
    $msg = 'Disconnected ' + $remote.Count + ' remote sessions: ' + (($remote | ForEach-Object { $_.User }) -join ', ')
    Log(2, $msg)
    @{ Result = 0 }
} catch {
    $msg = 'Could not disconnect the remote sessions: ' + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1 }
}
