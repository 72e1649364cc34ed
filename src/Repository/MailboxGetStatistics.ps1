# The statistics of the Exchange Online mailbox EmailAddress (Get-MailboxStatistics of module
# ExchangeOnlineManagement), one output per property; MailboxDisplayName is its DisplayName.
try {
    Import-Module ExchangeOnlineManagement -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-ExchangeOnline -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ShowBanner:$false -ErrorAction Stop
    $stats = Get-MailboxStatistics -Identity $%id%EmailAddress%id% -ErrorAction Stop
    $out = @{}
    foreach ($name in 'RunspaceId', 'AssociatedItemCount', 'DeletedItemCount', 'DisconnectDate', 'DisconnectReason', 'ItemCount',
        'LastLoggedOnUserAccount', 'LastLogoffTime', 'LastLogonTime', 'LegacyDN', 'MailboxGuid', 'ObjectClass', 'StorageLimitStatus',
        'TotalDeletedItemSize', 'TotalItemSize', 'MailboxTableIdentifier', 'Database', 'ServerName', 'DatabaseName', 'MoveHistory',
        'IsQuarantined', 'IsArchiveMailbox', 'IsMoveDestination', 'Identity', 'MapiIdentity', 'OriginatingServer', 'IsValid') { $out[$name] = [string]$stats.$name }
    $out.MailboxDisplayName = [string]$stats.DisplayName
    $%id%ResultString%id% = "The mailbox " + $%id%EmailAddress%id% + " holds " + $stats.ItemCount + " items, " + $stats.TotalItemSize
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $out = @{}
    $%id%ResultString%id% = "Could not read the statistics of the mailbox " + $%id%EmailAddress%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
} finally {
    Disconnect-ExchangeOnline -Confirm:$false -ErrorAction SilentlyContinue
}
$out.ResultString = $%id%ResultString%id%
$out.Result = $%id%Result%id%
$out
