# The recipients of the global address list GALName: those its recipient filter chooses and that
# are not hidden from address lists, by name. Runs in the child PowerShell and hands back one table
# of outputs.
try {
    Import-Module Microsoft.Exchange.Management.PowerShell.E2010 -ErrorAction Stop
    $gal = Get-GlobalAddressList -Identity $%id%GALName%id% -ErrorAction Stop
    $recipients = @(Get-Recipient -RecipientPreviewFilter $gal.RecipientFilter -ResultSize Unlimited -ErrorAction Stop |
        Where-Object { -not $_.HiddenFromAddressListsEnabled } | Sort-Object Name | ForEach-Object {
            [PSCustomObject]@{ Name = $_.Name; DisplayName = $_.DisplayName; PrimarySmtpAddress = [string]$_.PrimarySmtpAddress; RecipientType = [string]$_.RecipientType }
        })
    $msg = "The address list " + $gal.Name + " holds " + $recipients.Count + " recipients"
    Log(2, $msg)
    @{ Recipients = $recipients; Result = 0 }
} catch {
    $msg = "Could not list the recipients of the address list " + $%id%GALName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1 }
}
