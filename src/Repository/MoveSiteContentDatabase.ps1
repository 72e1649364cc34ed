# Moves the SharePoint site collection SiteURL into the content database DestinationDatabase
# (Move-SPSite of the SharePoint snap-in). Hands Result and ResultString back in one Hashtable.
try {
    if (Get-Command Add-PSSnapin -ErrorAction Ignore) { Add-PSSnapin Microsoft.SharePoint.PowerShell -ErrorAction Ignore }
    Move-SPSite -Identity $%id%SiteURL%id% -DestinationDatabase $%id%DestinationDatabase%id% -Confirm:$false -ErrorAction Stop
    $%id%ResultString%id% = "Moved " + $%id%SiteURL%id% + " to the content database " + $%id%DestinationDatabase%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not move the site " + $%id%SiteURL%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
@{ Result = $%id%Result%id%; ResultString = $%id%ResultString%id% }
