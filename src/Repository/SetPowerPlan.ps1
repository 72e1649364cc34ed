# Makes the power scheme Powerplan (its name or GUID, as powercfg.exe /list shows them) the active
# one (powercfg.exe /setactive).
try {
    $plan = ([string]$%id%Powerplan%id%).Trim()
    $list = @(powercfg.exe /list 2>&1 | ForEach-Object { [string]$_ })
    if ($LASTEXITCODE -ne 0) { throw ($list -join ' ') }
    $schemes = @(foreach ($line in $list) { if ($line -match 'GUID:\s*([0-9a-fA-F-]{36})\s+\((.*)\)') { @{ Guid = $Matches[1]; Name = $Matches[2] } } })
    $scheme = $schemes | Where-Object { $_.Name -eq $plan -or $_.Guid -eq $plan } | Select-Object -First 1
    if (-not $scheme) { throw ("There is no power plan '" + $plan + "'; the plans are " + (($schemes | ForEach-Object { $_.Name }) -join ', ')) }
    $out = @(powercfg.exe /setactive $scheme.Guid 2>&1 | ForEach-Object { [string]$_ })
    if ($LASTEXITCODE -ne 0) { throw ($out -join ' ') }
    $msg = 'The active power plan is now ' + $scheme.Name
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not set the power plan ' + $%id%Powerplan%id% + ': ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
