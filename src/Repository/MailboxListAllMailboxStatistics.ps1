# The statistics of every Exchange Online mailbox (Get-Mailbox and Get-MailboxStatistics of module
# ExchangeOnlineManagement) and their number.
try {
    Import-Module ExchangeOnlineManagement -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-ExchangeOnline -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ShowBanner:$false -ErrorAction Stop
    $%id%MailboxStats%id% = @(Get-Mailbox -ResultSize Unlimited -ErrorAction Stop | ForEach-Object { Get-MailboxStatistics -Identity $_.PrimarySmtpAddress -ErrorAction Stop } |
        Select-Object DisplayName, ItemCount, @{ n = 'TotalItemSize'; e = { [string]$_.TotalItemSize } }, DeletedItemCount,
            @{ n = 'TotalDeletedItemSize'; e = { [string]$_.TotalDeletedItemSize } }, @{ n = 'LastLogonTime'; e = { [string]$_.LastLogonTime } },
            @{ n = 'StorageLimitStatus'; e = { [string]$_.StorageLimitStatus } })
    $%id%MailboxStatsRowCount%id% = $%id%MailboxStats%id%.Count
    $%id%ResultString%id% = "Read the statistics of " + $%id%MailboxStatsRowCount%id% + " mailboxes"
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not read the mailbox statistics: " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
} finally {
    Disconnect-ExchangeOnline -Confirm:$false -ErrorAction SilentlyContinue
}
@{ MailboxStats = $%id%MailboxStats%id%; MailboxStatsRowCount = $%id%MailboxStatsRowCount%id%; ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
