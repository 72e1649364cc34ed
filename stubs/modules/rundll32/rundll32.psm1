# Stand-in for rundll32.exe with powrprof.dll,SetSuspendState <hibernate>,<force>,<disable wake>
# (Suspend, or Hibernate when the first number is not 0) and user32.dll,LockWorkStation (Lock):
# appends the request to <state>/power/requests.json under $env:PEE_STANDIN_STATE (default:
# pee-standin in the system temp folder), [ { "Action": "Suspend", "Command": "...", "Time": "..." } ],
# and suspends or locks nothing. Like the program it writes nothing; $LASTEXITCODE is 0, or 1
# for an entry point this stand-in does not know.

function rundll32.exe {
    $words = @(foreach ($a in $args) { @($a) -join "," })
    $entry = if ($words.Count) { $words[0].ToLowerInvariant() } else { '' }
    $action = if ($entry -eq 'powrprof.dll,setsuspendstate') {
        if ($words.Count -gt 1 -and $words[1].Split(',')[0].Trim() -notin '0', 'false') { 'Hibernate' } else { 'Suspend' }
    } elseif ($entry -eq 'user32.dll,lockworkstation') { 'Lock' }
    if (-not $action) {
        $global:LASTEXITCODE = 1
        return "The entry point $($words -join ' ') is not supported by this stand-in of rundll32."
    }
    $folder = Join-Path $(if ($env:PEE_STANDIN_STATE) { $env:PEE_STANDIN_STATE } else { Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }) 'power'
    New-Item -ItemType Directory -Path $folder -Force | Out-Null
    $file = Join-Path $folder 'requests.json'
    $requests = @(if (Test-Path -LiteralPath $file) { Get-Content -LiteralPath $file -Raw | ConvertFrom-Json })
    $requests += [PSCustomObject]@{ Action = $action; Command = 'rundll32.exe ' + ($words -join ' '); Time = [datetime]::Now.ToString('o') }
    ConvertTo-Json -InputObject $requests | Set-Content -LiteralPath $file
    $global:LASTEXITCODE = 0
}
