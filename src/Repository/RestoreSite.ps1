# Restores the SharePoint site collection SiteURL from the backup file Path (Restore-SPSite of the
# SharePoint snap-in); a site already at SiteURL is replaced only when Overwrite is True. Hands
# Result and ResultString back in one Hashtable.
try {
    if (Get-Command Add-PSSnapin -ErrorAction Ignore) { Add-PSSnapin Microsoft.SharePoint.PowerShell -ErrorAction Ignore }
    $overwrite = $%id%Overwrite%id% -eq 'True'
    Restore-SPSite -Identity $%id%SiteURL%id% -Path $%id%Path%id% -Force:$overwrite -Confirm:$false -ErrorAction Stop
    $%id%ResultString%id% = "Restored " + $%id%SiteURL%id% + " from " + $%id%Path%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not restore the site " + $%id%SiteURL%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
@{ Result = $%id%Result%id%; ResultString = $%id%ResultString%id% }
