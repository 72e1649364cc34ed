# Turns scavenging of stale records on or off (EnableScavenging) on this computer's DNS server,
# for the server and all its zones (Set-DnsServerScavenging). With StartScavenging True the server
# scavenges every ScavengingInterval days (as now set when empty); False stops that. Records are
# kept DefaultNoRefreshInterval days without refresh and may be refreshed for
# DefaultRefreshInterval days more before they are stale (as now set when empty).
try {
    $settings = @{ ScavengingState = $%id%EnableScavenging%id% -eq 'True'; ApplyOnAllZones = $true; ErrorAction = 'Stop' }
    if ($%id%StartScavenging%id% -ne 'True') { $settings.ScavengingInterval = [timespan]::Zero }
    elseif ($%id%ScavengingInterval%id%) { $settings.ScavengingInterval = [timespan]::FromDays([double]$%id%ScavengingInterval%id%) }
    if ($%id%DefaultNoRefreshInterval%id%) { $settings.NoRefreshInterval = [timespan]::FromDays([double]$%id%DefaultNoRefreshInterval%id%) }
    if ($%id%DefaultRefreshInterval%id%) { $settings.RefreshInterval = [timespan]::FromDays([double]$%id%DefaultRefreshInterval%id%) }
    Set-DnsServerScavenging @settings
    $msg = "Scavenging is now " + $(if ($settings.ScavengingState) { 'on' } else { 'off' })
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not set the DNS scavenging: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
