# The deleted mailboxes of Exchange Online (Get-Mailbox -SoftDeletedMailbox of module
# ExchangeOnlineManagement): the mailbox EmailAddress when ONEORALLMAILBOX is One, all of them
# when it is All; with their number.
try {
    Import-Module ExchangeOnlineManagement -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-ExchangeOnline -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ShowBanner:$false -ErrorAction Stop
    if ($%id%ONEORALLMAILBOX%id% -eq 'All') { $mailboxes = Get-Mailbox -SoftDeletedMailbox -ResultSize Unlimited -ErrorAction Stop }
    else { $mailboxes = Get-Mailbox -SoftDeletedMailbox -Identity $%id%EmailAddress%id% -ErrorAction Stop }
    $%id%DeletedMailboxes%id% = @($mailboxes | Select-Object Name, DisplayName, PrimarySmtpAddress, RecipientTypeDetails, @{ n = 'WhenSoftDeleted'; e = { [string]$_.WhenSoftDeleted } })
    $%id%DeletedMailboxesCount%id% = $%id%DeletedMailboxes%id%.Count
    $%id%ResultString%id% = "Found " + $%id%DeletedMailboxesCount%id% + " deleted mailboxes"
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not list the deleted mailboxes: " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
} finally {
    Disconnect-ExchangeOnline -Confirm:$false -ErrorAction SilentlyContinue
}
@{ DeletedMailboxes = $%id%DeletedMailboxes%id%; DeletedMailboxesCount = $%id%DeletedMailboxesCount%id%; ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
