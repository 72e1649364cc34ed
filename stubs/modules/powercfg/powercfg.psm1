# Stand-in for powercfg.exe: /list (/l) and /setactive (/s) <scheme GUID>. Like the tool it writes
# text and sets $LASTEXITCODE (0 on success, 1 on failure).
# State: <state>/power/plans.json under $env:PEE_STANDIN_STATE (default: pee-standin in the system
# temp folder), the power schemes of the machine:
#   [ { "Guid": "381b4222-f694-41f0-9685-ff5bb260df2e", "Name": "Balanced", "Active": true } ]

function powercfg.exe {
    $file = Join-Path $(if ($env:PEE_STANDIN_STATE) { $env:PEE_STANDIN_STATE } else { Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }) 'power/plans.json'
    $words = @(foreach ($a in $args) { @($a) -join "," })
    $plans = @(if (Test-Path -LiteralPath $file) { Get-Content -LiteralPath $file -Raw | ConvertFrom-Json })
    $line = { param($p) 'Power Scheme GUID: {0}  ({1}){2}' -f $p.Guid, $p.Name, $(if ($p.Active) { ' *' } else { '' }) }
    $global:LASTEXITCODE = 0
    switch ($(if ($words.Count) { $words[0].ToLowerInvariant() } else { '' })) {
        { $_ -in '/list', '/l', '-list', '-l' } {
            ''
            'Existing Power Schemes (* Active)'
            '-----------------------------------'
            foreach ($p in $plans) { & $line $p }
            return
        }
        { $_ -in '/setactive', '/s', '-setactive', '-s' } {
            $guid = [guid]::Empty
            if ($words.Count -lt 2 -or -not [guid]::TryParse($words[1], [ref]$guid)) { $global:LASTEXITCODE = 1; 'Invalid Parameters -- try "/?" for help'; return }
            $target = $plans | Where-Object { [guid]$_.Guid -eq $guid } | Select-Object -First 1
            if (-not $target) { $global:LASTEXITCODE = 1; 'The power scheme, subgroup or setting specified does not exist.'; return }
            foreach ($p in $plans) { $p.Active = ($p -eq $target) }
            ConvertTo-Json -InputObject $plans | Set-Content -LiteralPath $file
            return
        }
        default { $global:LASTEXITCODE = 1; "The option $($words -join ' ') is not supported by this stand-in of powercfg." }
    }
}
