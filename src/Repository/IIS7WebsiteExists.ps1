# Whether IIS has a web site named SiteName (Get-Website of WebAdministration), in WebsiteExists.
# Run in the child PowerShell (Vista or later) it hands its outputs back in one Hashtable.
try {
    $%id%WebsiteExists%id% = [bool](Get-Website -Name $%id%SiteName%id%)
    $%id%ResultString%id% = "The web site " + $%id%SiteName%id% + " exists: " + $%id%WebsiteExists%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not look for the web site " + $%id%SiteName%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
if ($Host.Name -ne 'AgentHost') {
    @{ WebsiteExists = $%id%WebsiteExists%id%; Result = $%id%Result%id%; ResultString = $%id%ResultString%id% }
}
