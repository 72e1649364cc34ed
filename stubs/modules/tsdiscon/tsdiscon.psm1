# Stand-in for tsdiscon.exe: "tsdiscon.exe <session id>" marks the session disconnected (State
# "Disc", no session name) in <state>/sessions.json under $env:PEE_STANDIN_STATE (default:
# pee-standin in the system temp folder), the file the quser stand-in lists (quser.psm1 describes
# it). Messages are text; $LASTEXITCODE is 0 or 1.

function tsdiscon.exe {
    $sessionsFile = Join-Path $(if ($env:PEE_STANDIN_STATE) { $env:PEE_STANDIN_STATE } else { Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }) 'sessions.json'
    $words = @(foreach ($a in $args) { @($a) -join "," })
    $which = $words | Select-Object -First 1
    $global:LASTEXITCODE = 1
    $sessions = @(if (Test-Path -LiteralPath $sessionsFile) { Get-Content -LiteralPath $sessionsFile -Raw | ConvertFrom-Json })
    $session = $sessions | Where-Object { [string]$_.Id -eq $which } | Select-Object -First 1
    if (-not $session) { return "Session $which not found." }
    $session.State = 'Disc'
    $session.SessionName = ''
    ConvertTo-Json -InputObject $sessions -Depth 3 | Set-Content -LiteralPath $sessionsFile
    $global:LASTEXITCODE = 0
}
