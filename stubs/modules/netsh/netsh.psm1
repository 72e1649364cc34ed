# Stand-in for netsh.exe: "netsh advfirewall reset" gives the Windows firewall back its default
# policy: each profile on with its actions not configured, and none of the rules added to it (the
# rules of the groups Windows brings, whose group names point into a resource as "@file,-id",
# stay). The firewall is the NetSecurity stand-in's file, <state>/firewall.json under
# $env:PEE_STANDIN_STATE (see that module). Like the program, it writes its output as text and
# sets $LASTEXITCODE (0 on success).

function netsh {
    $words = @($args | ForEach-Object { [string]$_ })
    if (($words -join ' ') -ne 'advfirewall reset') {
        $global:LASTEXITCODE = 1
        'The following command was not found: ' + ($words -join ' ') + '.'
        return
    }
    $root = $env:PEE_STANDIN_STATE
    if ([string]::IsNullOrEmpty($root)) { $root = Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }
    $path = Join-Path $root 'firewall.json'
    $firewall = if (Test-Path -LiteralPath $path) { Get-Content -LiteralPath $path -Raw | ConvertFrom-Json -AsHashtable } else { [ordered]@{} }
    $profiles = [ordered]@{}
    foreach ($name in 'Domain', 'Private', 'Public') {
        $profiles[$name] = [ordered]@{ Enabled = 'True'; DefaultInboundAction = 'NotConfigured'; DefaultOutboundAction = 'NotConfigured' }
    }
    $firewall.Profiles = $profiles
    $firewall.Rules = @($firewall.Rules | Where-Object { $_ -and ([string]$_.Group).StartsWith('@') })
    New-Item -ItemType Directory -Path $root -Force | Out-Null
    ConvertTo-Json -InputObject $firewall -Depth 5 | Set-Content -LiteralPath $path
    $global:LASTEXITCODE = 0
    'Ok.'
}
