# Gives the Windows firewall back its default policy, its default settings and rules
# (netsh advfirewall reset).
try {
    $out = @(netsh advfirewall reset 2>&1 | ForEach-Object { [string]$_ })
    if ($LASTEXITCODE -ne 0) { throw ($out -join ' ').Trim() }
    Log(2, "Reset the Windows firewall to its defaults")
    $%id%Result%id% = 0
} catch {
    $msg = "Could not reset the Windows firewall: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
