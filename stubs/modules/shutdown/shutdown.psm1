# Stand-in for shutdown.exe /h (hibernate this computer): appends the request to
# <state>/power/requests.json under $env:PEE_STANDIN_STATE (default: pee-standin in the system temp
# folder), [ { "Action": "Hibernate", "Command": "shutdown.exe /h", "Time": "..." } ], and powers
# nothing down. Other switches are refused, as this stand-in does not take them.

function shutdown.exe {
    $words = @(foreach ($a in $args) { @($a) -join "," })
    if ($words.Count -ne 1 -or @('/h', '-h') -notcontains $words[0].ToLowerInvariant()) {
        $global:LASTEXITCODE = 1
        return "The option $($words -join ' ') is not supported by this stand-in of shutdown.exe (only /h)."
    }
    Add-PowerRequest 'Hibernate' ('shutdown.exe ' + ($words -join ' '))
    $global:LASTEXITCODE = 0
}

function Add-PowerRequest([string]$Action, [string]$Command) {
    $folder = Join-Path $(if ($env:PEE_STANDIN_STATE) { $env:PEE_STANDIN_STATE } else { Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }) 'power'
    New-Item -ItemType Directory -Path $folder -Force | Out-Null
    $file = Join-Path $folder 'requests.json'
    $requests = @(if (Test-Path -LiteralPath $file) { Get-Content -LiteralPath $file -Raw | ConvertFrom-Json })
    $requests += [PSCustomObject]@{ Action = $Action; Command = $Command; Time = [datetime]::Now.ToString('o') }
    ConvertTo-Json -InputObject $requests | Set-Content -LiteralPath $file
}
