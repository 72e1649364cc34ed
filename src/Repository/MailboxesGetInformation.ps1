# The properties of the Exchange Online mailbox EmailAddress (Get-Mailbox of module
# ExchangeOnlineManagement), one output per property; MailboxDisplayName is its DisplayName.
try {
    Import-Module ExchangeOnlineManagement -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-ExchangeOnline -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ShowBanner:$false -ErrorAction Stop
    $mailbox = Get-Mailbox -Identity $%id%EmailAddress%id% -ErrorAction Stop
    $out = @{}
    foreach ($name in 'Name', 'Database', 'UseDatabaseRetentionDefaults', 'ExchangeGuid', 'IsMailboxEnabled', 'ProhibitSendQuota',
        'ProhibitSendReceiveQuota', 'RecoverableItemsQuota', 'RecoverableItemsWarningQuota', 'CalendarLoggingQuota', 'IsResource', 'IsLinked',
        'IsShared', 'SamAccountName', 'ServerName', 'UseDatabaseQuotaDefaults', 'IssueWarningQuota', 'RulesQuota', 'UserPrincipalName',
        'WindowsLiveID', 'MicrosoftOnlineServicesID', 'IsPersonToPersonTextMessagingEnabled', 'IsMachineToPersonTextMessagingEnabled',
        'SKUAssigned', 'WhenMailboxCreated', 'HasPicture', 'HasSpokenName', 'Alias', 'ExternalDirectoryObjectId', 'HiddenFromAddressListsEnabled',
        'MaxSendSize', 'MaxReceiveSize', 'ModerationEnabled', 'PrimarySmtpAddress', 'RecipientType', 'RecipientTypeDetails',
        'RequireSenderAuthenticationEnabled', 'SimpleDisplayName', 'SendModerationNotifications', 'WindowsEmailAddress', 'Identity') { $out[$name] = [string]$mailbox.$name }
    $out.MailboxDisplayName = [string]$mailbox.DisplayName
    $%id%ResultString%id% = "Read the mailbox " + $mailbox.PrimarySmtpAddress
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $out = @{}
    $%id%ResultString%id% = "Could not read the mailbox " + $%id%EmailAddress%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
} finally {
    Disconnect-ExchangeOnline -Confirm:$false -ErrorAction SilentlyContinue
}
$out.ResultString = $%id%ResultString%id%
$out.Result = $%id%Result%id%
$out
