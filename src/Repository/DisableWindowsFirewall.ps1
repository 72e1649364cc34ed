# Turns the Windows firewall off in its domain, private and public profiles (Set-NetFirewallProfile).
try {
    Set-NetFirewallProfile -Profile Domain, Private, Public -Enabled False -ErrorAction Stop
    Log(2, "Turned the Windows firewall off")
    $%id%Result%id% = 0
} catch {
    $msg = "Could not turn the Windows firewall off: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
