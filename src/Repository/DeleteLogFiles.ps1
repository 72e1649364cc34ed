# Deletes the log files (*.log) of the IIS web site SiteName last written more than Days days ago,
# from its log folder (the site's log directory, W3SVC<site id>). Run in the child PowerShell
# (Vista or later) it hands Result and ResultString back in one Hashtable.
try {
    $name = $%id%SiteName%id%
    $days = [int]$%id%Days%id%
    $site = Get-Website -Name $name
    if (-not $site) { throw "The web site $name does not exist" }
    $folder = Join-Path ([Environment]::ExpandEnvironmentVariables($site.logFile.directory)) ("W3SVC" + $site.id)
    $limit = (Get-Date).AddDays(-$days)
    $old = @(Get-ChildItem -LiteralPath $folder -Filter '*.log' -File -ErrorAction Stop | Where-Object { $_.LastWriteTime -lt $limit })
    $old | Remove-Item -Force -ErrorAction Stop
    $%id%ResultString%id% = "Deleted " + $old.Count + " log files older than $days days from " + $folder
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not delete the log files of the web site " + $%id%SiteName%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
if ($Host.Name -ne 'AgentHost') { @{ Result = $%id%Result%id%; ResultString = $%id%ResultString%id% } }
