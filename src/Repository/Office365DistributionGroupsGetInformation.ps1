# The properties of the Exchange Online distribution group GroupName (Get-DistributionGroup of
# module ExchangeOnlineManagement), one output per property; GroupDisplayName is its DisplayName.
try {
    Import-Module ExchangeOnlineManagement -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-ExchangeOnline -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ShowBanner:$false -ErrorAction Stop
    $group = Get-DistributionGroup -Identity $%id%GroupName%id% -ErrorAction Stop
    $out = @{}
    $names = @('Name', 'RunspaceId', 'GroupType', 'SamAccountName', 'BypassNestedModerationEnabled', 'MemberJoinRestriction', 'MemberDepartRestriction',
        'ExpansionServer', 'ReportToManagerEnabled', 'ReportToOriginatorEnabled', 'SendOofMessageToOriginatorEnabled', 'Alias', 'ArbitrationMailbox',
        'OrganizationalUnit', 'ExternalDirectoryObjectId', 'HiddenFromAddressListsEnabled', 'LastExchangeChangedTime', 'LegacyExchangeDN',
        'MaxSendSize', 'MaxReceiveSize', 'ModerationEnabled', 'EmailAddressPolicyEnabled', 'PrimarySmtpAddress', 'RecipientType',
        'RecipientTypeDetails', 'RequireSenderAuthenticationEnabled', 'SimpleDisplayName', 'SendModerationNotifications', 'WindowsEmailAddress',
        'MailTip') + @(1..15 | ForEach-Object { "CustomAttribute$_" })
    foreach ($name in $names) { $out[$name] = [string]$group.$name }
    $out.GroupDisplayName = [string]$group.DisplayName
    $%id%ResultString%id% = "Read the distribution group " + $group.PrimarySmtpAddress
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $out = @{}
    $%id%ResultString%id% = "Could not read the distribution group " + $%id%GroupName%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
} finally {
    Disconnect-ExchangeOnline -Confirm:$false -ErrorAction SilentlyContinue
}
$out.ResultString = $%id%ResultString%id%
$out.Result = $%id%Result%id%
$out
