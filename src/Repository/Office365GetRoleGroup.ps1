# The properties of the Exchange Online role group GroupName (Get-RoleGroup of module
# ExchangeOnlineManagement), one output per property; RoleGroupDisplayName is its DisplayName.
try {
    Import-Module ExchangeOnlineManagement -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-ExchangeOnline -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ShowBanner:$false -ErrorAction Stop
    $group = Get-RoleGroup -Identity $%id%GroupName%id% -ErrorAction Stop
    $out = @{}
    foreach ($name in 'RunspaceId', 'ExternalDirectoryObjectId', 'SamAccountName', 'Description', 'RoleGroupType', 'LinkedGroup', 'LinkedPartnerGroupId',
        'LinkedPartnerOrganizationId', 'Identity', 'IsValid', 'ExchangeVersion', 'Name', 'DistinguishedName', 'Guid', 'ObjectClass', 'WhenChanged',
        'WhenCreated', 'WhenChangedUTC', 'WhenCreatedUTC', 'OrganizationId', 'OriginatingServer') { $out[$name] = @($group.$name) -join ', ' }
    $out.RoleGroupDisplayName = [string]$group.DisplayName
    $%id%ResultString%id% = "Read the role group " + $group.Name
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $out = @{}
    $%id%ResultString%id% = "Could not read the role group " + $%id%GroupName%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
} finally {
    Disconnect-ExchangeOnline -Confirm:$false -ErrorAction SilentlyContinue
}
$out.ResultString = $%id%ResultString%id%
$out.Result = $%id%Result%id%
$out
