# Every Exchange Online mailbox (Get-Mailbox of module ExchangeOnlineManagement) and their number.
try {
    Import-Module ExchangeOnlineManagement -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-ExchangeOnline -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ShowBanner:$false -ErrorAction Stop
    $%id%MailboxData%id% = @(Get-Mailbox -ResultSize Unlimited -ErrorAction Stop | Select-Object Name, DisplayName, Alias, PrimarySmtpAddress,
        RecipientTypeDetails, @{ n = 'WhenCreated'; e = { [string]$_.WhenCreated } })
    $%id%MailboxDataCount%id% = $%id%MailboxData%id%.Count
    $%id%ResultString%id% = "Found " + $%id%MailboxDataCount%id% + " mailboxes"
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not list the mailboxes: " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
} finally {
    Disconnect-ExchangeOnline -Confirm:$false -ErrorAction SilentlyContinue
}
@{ MailboxData = $%id%MailboxData%id%; MailboxDataCount = $%id%MailboxDataCount%id%; ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
