# Backs up every classic event log of Computer into the folder Path, one <Log>.evtx file per
# log (wevtutil export-log), replacing older backups of the same name.
try {
    $computer = $%id%Computer%id%
    if ([string]::IsNullOrEmpty($computer)) { $computer = 'localhost' }
    $folder = $%id%Path%id%
    New-Item -ItemType Directory -Path $folder -Force -ErrorAction Stop | Out-Null
    $logs = @(Get-EventLog -List -ComputerName $computer -ErrorAction Stop)
    foreach ($log in $logs) {
        $file = Join-Path $folder ($log.Log + '.evtx')
        $out = wevtutil epl $log.Log $file ('/r:' + $computer) /ow:true 2>&1
        if ($LASTEXITCODE -ne 0) { throw (($out | Out-String).Trim()) }
    }
    $msg = "Backed up the event logs " + (($logs | ForEach-Object { $_.Log }) -join ', ') + " of " + $computer + " to " + $folder
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not back up the event logs of " + $%id%Computer%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
