# Stand-in for quser.exe: "quser.exe [/server:name]". Like the tool it writes a table of the
# sessions (or "No User exists for *") as text and sets $LASTEXITCODE (0, or 1 when there is no
# session). This stand-in holds one machine: the local computer.
# State: <state>/sessions.json under $env:PEE_STANDIN_STATE (default: pee-standin in the system
# temp folder), shared with the tsdiscon stand-in:
#   [ { "Id": 2, "UserName": "jdoe", "SessionName": "rdp-tcp#1", "State": "Active",
#       "IdleTime": "none", "LogonTime": "2024-01-31T09:00:00" } ]
# A disconnected session has State "Disc" and no session name.

function quser.exe {
    $sessionsFile = Join-Path $(if ($env:PEE_STANDIN_STATE) { $env:PEE_STANDIN_STATE } else { Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }) 'sessions.json'
    $words = @(foreach ($a in $args) { @($a) -join "," })
    $server = $words | Where-Object { $_ -like '/server:*' } | ForEach-Object { $_.Substring(8) } | Select-Object -First 1
    if ($server -and @('.', 'localhost', '127.0.0.1', [Environment]::MachineName) -notcontains $server) {
        $global:LASTEXITCODE = 1
        return "Error 0x000006BA enumerating sessionnames`nError [1722]:The RPC server is unavailable."
    }
    $sessions = @(if (Test-Path -LiteralPath $sessionsFile) { Get-Content -LiteralPath $sessionsFile -Raw | ConvertFrom-Json })
    if ($sessions.Count -eq 0) {
        $global:LASTEXITCODE = 1
        return 'No User exists for *'
    }
    ' USERNAME              SESSIONNAME        ID  STATE   IDLE TIME  LOGON TIME'
    foreach ($s in $sessions | Sort-Object { [int]$_.Id }) {
        $logon = ([datetime]$s.LogonTime).ToString('M/d/yyyy h:mm tt', [cultureinfo]'en-US')
        $idle = if ($s.IdleTime) { $s.IdleTime } else { 'none' }
        ' {0,-22}{1,-17}{2,4}  {3,-8}{4,9}  {5}' -f $s.UserName, $s.SessionName, $s.Id, $s.State, $idle, $logon
    }
    $global:LASTEXITCODE = 0
}
