# Changes the Exchange Online distribution group GroupName (Set-DistributionGroup of module
# ExchangeOnlineManagement). The choices arrive as designer values whose first word is the
# setting: BypassNestedModerationEnabled Enabled or Disabled, HideFromExchangeList Enabled_... (hide)
# or Disabled_..., memberjoinrestriction Open_/Closed_/ApprovalRequired_..., memberdepartrestriction
# Open_/Closed_... . Name, Alias, DisplayName, PrimarySMTPAddress, ManagedBy and EmailAddresses
# (comma-separated) change only when given.
try {
    Import-Module ExchangeOnlineManagement -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-ExchangeOnline -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ShowBanner:$false -ErrorAction Stop
    $params = @{ Identity = $%id%GroupName%id% }
    if ($%id%BypassNestedModerationEnabled%id%) { $params.BypassNestedModerationEnabled = ($%id%BypassNestedModerationEnabled%id% -split '_')[0] -eq 'Enabled' }
    if ($%id%HideFromExchangeList%id%) { $params.HiddenFromAddressListsEnabled = ($%id%HideFromExchangeList%id% -split '_')[0] -eq 'Enabled' }
    if ($%id%memberjoinrestriction%id%) { $params.MemberJoinRestriction = ($%id%memberjoinrestriction%id% -split '_')[0] }
    if ($%id%memberdepartrestriction%id%) { $params.MemberDepartRestriction = ($%id%memberdepartrestriction%id% -split '_')[0] }
    $fields = @{ Name = $%id%Name%id%; Alias = $%id%Alias%id%; DisplayName = $%id%DisplayName%id%; PrimarySmtpAddress = $%id%PrimarySMTPAddress%id%
        ManagedBy = $%id%ManagedBy%id% }
    foreach ($key in $fields.Keys) { if (-not [string]::IsNullOrEmpty($fields[$key])) { $params[$key] = $fields[$key] } }
    if (-not [string]::IsNullOrEmpty($%id%EmailAddresses%id%)) { $params.EmailAddresses = @($%id%EmailAddresses%id% -split ',' | ForEach-Object { $_.Trim() } | Where-Object { $_ }) }
    Set-DistributionGroup @params -ErrorAction Stop
    $%id%ResultString%id% = "Changed the distribution group " + $%id%GroupName%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not change the distribution group " + $%id%GroupName%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
} finally {
    Disconnect-ExchangeOnline -Confirm:$false -ErrorAction SilentlyContinue
}
@{ ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
