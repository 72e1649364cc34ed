# Turns the Windows firewall on in its domain, private and public profiles (Set-NetFirewallProfile).
try {
    Set-NetFirewallProfile -Profile Domain, Private, Public -Enabled True -ErrorAction Stop
    Log(2, "Turned the Windows firewall on")
    $%id%Result%id% = 0
} catch {
    $msg = "Could not turn the Windows firewall on: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
