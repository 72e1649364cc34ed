# Backs up the SharePoint site collection SiteURL to the file Path, replacing an earlier backup
# there (Backup-SPSite of the SharePoint snap-in). Hands Result and ResultString back in one Hashtable.
try {
    if (Get-Command Add-PSSnapin -ErrorAction Ignore) { Add-PSSnapin Microsoft.SharePoint.PowerShell -ErrorAction Ignore }
    Backup-SPSite -Identity $%id%SiteURL%id% -Path $%id%Path%id% -Force -ErrorAction Stop
    $%id%ResultString%id% = "Backed up " + $%id%SiteURL%id% + " to " + $%id%Path%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not back up the site " + $%id%SiteURL%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
@{ Result = $%id%Result%id%; ResultString = $%id%ResultString%id% }
