# What the Office 365 tenant's online directory (Get-MsolUser of module MSOnline) holds on the user
# EmailAddress, one output per property; lists are joined with commas, Licenses names the plans.
try {
    Import-Module MSOnline -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-MsolService -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ErrorAction Stop
    $user = Get-MsolUser -UserPrincipalName $%id%EmailAddress%id% -ErrorAction Stop
    $out = @{}
    foreach ($name in 'AlternateEmailAddresses', 'BlockCredential', 'City', 'Country', 'Department', 'Errors', 'Fax', 'FirstName', 'ImmutableId',
        'IsBlackberryUser', 'IsLicensed', 'LastDirSyncTime', 'LastName', 'LicenseReconciliationNeeded', 'LiveId', 'MobilePhone', 'ObjectId',
        'Office', 'OverallProvisioningStatus', 'PasswordNeverExpires', 'PhoneNumber', 'PortalSettings', 'PostalCode', 'PreferredLanguage',
        'ProxyAddresses', 'SoftDeletionTimestamp', 'State', 'StreetAddress', 'StrongPasswordRequired', 'Title', 'UsageLocation',
        'UserPrincipalName', 'ValidationStatus') { $out[$name] = @($user.$name) -join ', ' }
    $out.UserDisplayName = [string]$user.DisplayName
    $out.Licenses = @($user.Licenses | ForEach-Object { $_.AccountSkuId }) -join ', '
    $%id%ResultString%id% = "Read the user " + $user.UserPrincipalName
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $out = @{}
    $%id%ResultString%id% = "Could not read the user " + $%id%EmailAddress%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
$out.ResultString = $%id%ResultString%id%
$out.Result = $%id%Result%id%
$out
