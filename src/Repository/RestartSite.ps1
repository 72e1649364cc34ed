# Restarts the IIS web site SiteName: stops it, then starts it (WebAdministration). Run in the
# child PowerShell (Vista or later) it hands Result and ResultString back in one Hashtable.
try {
    $name = $%id%SiteName%id%
    $site = Get-Website -Name $name
    if (-not $site) { throw "The web site $name does not exist" }
    Stop-Website -Name $site.name -ErrorAction Stop
    Start-Website -Name $site.name -ErrorAction Stop
    $%id%ResultString%id% = "Restarted the web site " + $site.name
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not restart the web site " + $%id%SiteName%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
if ($Host.Name -ne 'AgentHost') { @{ Result = $%id%Result%id%; ResultString = $%id%ResultString%id% } }
