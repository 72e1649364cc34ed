# Removes the SharePoint content database DatabaseName, with the site collections it holds
# (Remove-SPContentDatabase of the SharePoint snap-in). Hands Result and ResultString back in one Hashtable.
try {
    if (Get-Command Add-PSSnapin -ErrorAction Ignore) { Add-PSSnapin Microsoft.SharePoint.PowerShell -ErrorAction Ignore }
    Remove-SPContentDatabase -Identity $%id%DatabaseName%id% -Confirm:$false -Force -ErrorAction Stop
    $%id%ResultString%id% = "Removed the content database " + $%id%DatabaseName%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not remove the content database " + $%id%DatabaseName%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
@{ Result = $%id%Result%id%; ResultString = $%id%ResultString%id% }
