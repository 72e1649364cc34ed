# Stops the Exchange Online mailbox EmailAddress from forwarding its mail (Set-Mailbox of module
# ExchangeOnlineManagement).
try {
    Import-Module ExchangeOnlineManagement -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-ExchangeOnline -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ShowBanner:$false -ErrorAction Stop
    Set-Mailbox -Identity $%id%EmailAddress%id% -ForwardingSmtpAddress $null -DeliverToMailboxAndForward $false -ErrorAction Stop
    $%id%ResultString%id% = "The mailbox " + $%id%EmailAddress%id% + " no longer forwards its mail"
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not stop the forwarding of " + $%id%EmailAddress%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
} finally {
    Disconnect-ExchangeOnline -Confirm:$false -ErrorAction SilentlyContinue
}
@{ ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
