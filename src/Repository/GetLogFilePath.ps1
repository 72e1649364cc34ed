# The folder of the IIS web site SiteName's log files, in LogPath: the site's log directory
# (environment variables expanded) and W3SVC<site id> in it. Run in the child PowerShell
# (Vista or later) it hands its outputs back in one Hashtable.
try {
    $name = $%id%SiteName%id%
    $site = Get-Website -Name $name
    if (-not $site) { throw "The web site $name does not exist" }
    $directory = [Environment]::ExpandEnvironmentVariables($site.logFile.directory)
    $%id%LogPath%id% = Join-Path $directory ("W3SVC" + $site.id)
    $%id%ResultString%id% = "The log files of the web site " + $site.name + " are in " + $%id%LogPath%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not find the log folder of the web site " + $%id%SiteName%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
if ($Host.Name -ne 'AgentHost') { @{ LogPath = $%id%LogPath%id%; Result = $%id%Result%id%; ResultString = $%id%ResultString%id% } }
