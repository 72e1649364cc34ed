# Forwards the mail of the Exchange Online mailbox EmailOfMailbox to EmailToFwdTo (Set-Mailbox of
# module ExchangeOnlineManagement); with FwdAndDeliver True the mailbox keeps a copy.
try {
    Import-Module ExchangeOnlineManagement -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-ExchangeOnline -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ShowBanner:$false -ErrorAction Stop
    Set-Mailbox -Identity $%id%EmailOfMailbox%id% -ForwardingSmtpAddress $%id%EmailToFwdTo%id% -DeliverToMailboxAndForward ($%id%FwdAndDeliver%id% -eq 'True') -ErrorAction Stop
    $%id%ResultString%id% = "The mailbox " + $%id%EmailOfMailbox%id% + " forwards its mail to " + $%id%EmailToFwdTo%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not forward the mail of " + $%id%EmailOfMailbox%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
} finally {
    Disconnect-ExchangeOnline -Confirm:$false -ErrorAction SilentlyContinue
}
@{ ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
