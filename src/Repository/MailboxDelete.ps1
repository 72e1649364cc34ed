# Deletes the Exchange Online mailbox EmailAddress (Remove-Mailbox of module
# ExchangeOnlineManagement); Exchange Online keeps it among its deleted mailboxes.
try {
    Import-Module ExchangeOnlineManagement -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-ExchangeOnline -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ShowBanner:$false -ErrorAction Stop
    Remove-Mailbox -Identity $%id%EmailAddress%id% -Confirm:$false -ErrorAction Stop
    $%id%ResultString%id% = "Deleted the mailbox " + $%id%EmailAddress%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not delete the mailbox " + $%id%EmailAddress%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
} finally {
    Disconnect-ExchangeOnline -Confirm:$false -ErrorAction SilentlyContinue
}
@{ ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
