# Stops the IIS web site SiteName (Stop-Website of WebAdministration). Run in the child
# PowerShell (Vista or later) it hands Result and ResultString back in one Hashtable.
try {
    $name = $%id%SiteName%id%
    $site = Get-Website -Name $name
    if (-not $site) { throw "The web site $name does not exist" }
    Stop-Website -Name $site.name -ErrorAction Stop
    $%id%ResultString%id% = "Stopped the web site " + $site.name
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not stop the web site " + $%id%SiteName%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
if ($Host.Name -ne 'AgentHost') { @{ Result = $%id%Result%id%; ResultString = $%id%ResultString%id% } }
