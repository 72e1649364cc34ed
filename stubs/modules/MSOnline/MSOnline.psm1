# Stand-in for the MSOnline module: the online directory of one Office 365 tenant, kept in
# <state>/office365/tenant.json, where <state> is $env:PEE_STANDIN_STATE (default: pee-standin in
# the system temp folder). The Exchange Online stand-in (ExchangeOnlineManagement) keeps its part
# of the same tenant in the same file. The directory's part:
#   { "Administrator": { "UserPrincipalName": "admin@contoso.com", "Password": "..." },
#     "Company": { "DisplayName": "Contoso", "ObjectId": "..." },
#     "Domains": [ { "Name": "contoso.com", "Status": "Verified", "Authentication": "Managed",
#                    "IsDefault": true, "ValidityPeriod": 90, "NotificationDays": 14 } ],
#     "AccountSkus": [ { "AccountSkuId": "contoso:ENTERPRISEPACK", "ActiveUnits": 25 } ],
#     "Users": [ { "UserPrincipalName": "ann@contoso.com", "DisplayName": "Ann Lee", "ObjectId": "...",
#                  "Licenses": [ "contoso:ENTERPRISEPACK" ], "UsageLocation": "US", "Password": "...",
#                  "SoftDeletionTimestamp": null, ...the other user properties... } ],
#     "Groups": [ { "DisplayName": "Sales", "GroupType": "Security", "ObjectId": "...", "Members": [ ObjectIds ] } ],
#     "Roles": [ { "Name": "Company Administrator", "Description": "...", "ObjectId": "...", "Members": [ ObjectIds ] } ] }
# Connect-MsolService admits only the tenant's Administrator with its password; every other
# cmdlet needs that connection, as the real module does. Objects missing an ObjectId get one.

$script:Connected = $false

function Get-TenantFile {
    $root = $env:PEE_STANDIN_STATE
    if ([string]::IsNullOrEmpty($root)) { $root = Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }
    Join-Path (Join-Path $root 'office365') 'tenant.json'
}

function Read-Tenant {
    $file = Get-TenantFile
    if (-not (Test-Path -LiteralPath $file)) { return $null }
    $tenant = Get-Content -LiteralPath $file -Raw | ConvertFrom-Json -AsHashtable
    foreach ($key in 'Domains', 'AccountSkus', 'Users', 'Groups', 'Roles') { if ($null -eq $tenant[$key]) { $tenant[$key] = @() } }
    if ($null -eq $tenant.Company) { $tenant.Company = @{} }
    $missing = @($tenant.Company) + $tenant.Users + $tenant.Groups + $tenant.Roles | Where-Object { -not $_.ObjectId }
    foreach ($o in $missing) { $o.ObjectId = [guid]::NewGuid().ToString() }
    foreach ($u in $tenant.Users) { $u.Licenses = @($u.Licenses | Where-Object { $_ }) }
    foreach ($g in $tenant.Groups + $tenant.Roles) { $g.Members = @($g.Members | Where-Object { $_ }) }
    if ($missing) { Save-Tenant $tenant }
    $tenant
}

function Save-Tenant($tenant) {
    $tenant | ConvertTo-Json -Depth 10 | Set-Content -LiteralPath (Get-TenantFile)
}

function Use-Tenant {
    if (-not $script:Connected) { throw 'You must call the Connect-MsolService cmdlet before calling any other cmdlets.' }
    Read-Tenant
}

function Find-User($tenant, [string]$UserPrincipalName, [switch]$Deleted) {
    $user = $tenant.Users | Where-Object { $_.UserPrincipalName -eq $UserPrincipalName -and [bool]$_.SoftDeletionTimestamp -eq [bool]$Deleted } | Select-Object -First 1
    if (-not $user) { throw "User Not Found.  User: $UserPrincipalName." }
    $user
}

function Find-Group($tenant, [string]$ObjectId) {
    $group = $tenant.Groups | Where-Object { $_.ObjectId -eq $ObjectId } | Select-Object -First 1
    if (-not $group) { throw "Group Not Found.  Group: $ObjectId." }
    $group
}

# A password the directory makes up when none is given: eight letters and a number.
function New-Password {
    -join (1..8 | ForEach-Object { [char](Get-Random -Minimum 97 -Maximum 123) }) + (Get-Random -Maximum 100)
}

# A stored record as the object a cmdlet returns.
function ConvertTo-Object($record, [string]$TypeName, [string[]]$Except) {
    $o = [ordered]@{ PSTypeName = $TypeName }
    foreach ($key in $record.Keys) { if ($Except -notcontains $key) { $o[$key] = $record[$key] } }
    [pscustomobject]$o
}

# The user as Get-MsolUser shows it: what is stored, less the password, with the licence state.
function ConvertTo-MsolUser($user) {
    $o = ConvertTo-Object $user 'Microsoft.Online.Administration.User' 'Password', 'Licenses'
    $licenses = @($user.Licenses | ForEach-Object { [pscustomobject]@{ AccountSkuId = $_; AccountSku = $_.Split(':')[-1] } })
    $o | Add-Member -NotePropertyMembers ([ordered]@{ Licenses = $licenses; IsLicensed = $licenses.Count -gt 0
        OverallProvisioningStatus = $(if ($licenses) { 'Success' } else { 'None' }); ValidationStatus = 'Healthy' }) -PassThru
}

# A user or group as a member of a group or role (Get-MsolGroupMember, Get-MsolRoleMember).
function ConvertTo-Member($tenant, [string]$ObjectId, [string]$TypeName, [string]$TypeProperty) {
    $user = $tenant.Users | Where-Object { $_.ObjectId -eq $ObjectId -and -not $_.SoftDeletionTimestamp }
    $group = $tenant.Groups | Where-Object { $_.ObjectId -eq $ObjectId }
    if (-not $user -and -not $group) { return }
    $o = [ordered]@{ PSTypeName = $TypeName }
    if ($user) {
        $o.CommonName = $user.UserPrincipalName.Split('@')[0]; $o.DisplayName = $user.DisplayName; $o.EmailAddress = $user.UserPrincipalName
        $o[$TypeProperty] = 'User'; $o.IsLicensed = @($user.Licenses).Count -gt 0; $o.LastDirSyncTime = $user.LastDirSyncTime
        $o.OverallProvisioningStatus = if ($o.IsLicensed) { 'Success' } else { 'None' }
    } else {
        $o.CommonName = $group.DisplayName; $o.DisplayName = $group.DisplayName; $o.EmailAddress = $group.EmailAddress
        $o[$TypeProperty] = 'Group'; $o.IsLicensed = $false; $o.LastDirSyncTime = $group.LastDirSyncTime; $o.OverallProvisioningStatus = 'None'
    }
    $o.ObjectId = $ObjectId; $o.ValidationStatus = 'Healthy'
    [pscustomobject]$o
}

$script:ProfileFields = 'DisplayName', 'FirstName', 'LastName', 'Title', 'Department', 'Office', 'StreetAddress', 'PostalCode',
    'City', 'State', 'Country', 'PhoneNumber', 'MobilePhone', 'Fax', 'UsageLocation', 'PasswordNeverExpires', 'StrongPasswordRequired'

function Connect-MsolService {
    [CmdletBinding()]
    param([pscredential]$Credential)
    $tenant = Read-Tenant
    $script:Connected = $false
    $admin = if ($tenant) { $tenant.Administrator }
    if (-not $Credential -or -not $admin -or [string]::IsNullOrEmpty($admin.Password) -or $Credential.UserName -ne $admin.UserPrincipalName -or
        $Credential.GetNetworkCredential().Password -cne $admin.Password) {
        throw 'Authentication Error: Bad username or password.'
    }
    $script:Connected = $true
}

function Get-MsolCompanyInformation {
    [CmdletBinding()]
    param()
    $tenant = Use-Tenant
    ConvertTo-Object $tenant.Company 'Microsoft.Online.Administration.Company'
}

function Get-MsolDomain {
    [CmdletBinding()]
    param([string]$DomainName)
    $tenant = Use-Tenant
    $domains = @($tenant.Domains | Where-Object { -not $DomainName -or $_.Name -eq $DomainName })
    if ($DomainName -and -not $domains) { throw "Domain not found: $DomainName." }
    $domains | ForEach-Object { ConvertTo-Object $_ 'Microsoft.Online.Administration.Domain' }
}

function Get-MsolPasswordPolicy {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true)][string]$DomainName)
    $domain = Get-MsolDomain -DomainName $DomainName
    [pscustomobject]@{ PSTypeName = 'Microsoft.Online.Administration.PasswordPolicy'; NotificationDays = $domain.NotificationDays; ValidityPeriod = $domain.ValidityPeriod }
}

function Get-MsolUser {
    [CmdletBinding()]
    param([ValidateNotNullOrEmpty()][string]$UserPrincipalName, [string]$DomainName, [switch]$All, [switch]$ReturnDeletedUsers)
    $tenant = Use-Tenant
    if ($UserPrincipalName) {
        try { $user = Find-User $tenant $UserPrincipalName -Deleted:$ReturnDeletedUsers } catch { Write-Error -Message $_.Exception.Message -Category ObjectNotFound; return }
        return ConvertTo-MsolUser $user
    }
    $users = $tenant.Users | Where-Object { [bool]$_.SoftDeletionTimestamp -eq [bool]$ReturnDeletedUsers }
    if ($DomainName) { $users = $users | Where-Object { $_.UserPrincipalName -like "*@$DomainName" } }
    $users | ForEach-Object { ConvertTo-MsolUser $_ }
}

function New-MsolUser {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true)][string]$UserPrincipalName, [Parameter(Mandatory = $true)][string]$DisplayName,
        [string]$FirstName, [string]$LastName, [string]$Title, [string]$Department, [string]$Office, [string]$StreetAddress,
        [string]$PostalCode, [string]$City, [string]$State, [string]$Country, [string]$PhoneNumber, [string]$MobilePhone,
        [string]$Fax, [string]$UsageLocation, [string]$Password, [bool]$ForceChangePassword = $true,
        [bool]$PasswordNeverExpires = $false, [bool]$StrongPasswordRequired = $true, [string[]]$LicenseAssignment)
    $tenant = Use-Tenant
    if ($tenant.Users | Where-Object { $_.UserPrincipalName -eq $UserPrincipalName }) {
        throw "The value specified for the UserPrincipalName is already in use: $UserPrincipalName."
    }
    $domain = $UserPrincipalName.Split('@')[-1]
    if (-not ($tenant.Domains | Where-Object { $_.Name -eq $domain })) { throw "The domain portion of the UserPrincipalName is not valid: $domain." }
    if ([string]::IsNullOrEmpty($Password)) { $Password = New-Password }
    $user = [ordered]@{ UserPrincipalName = $UserPrincipalName; ObjectId = [guid]::NewGuid().ToString(); LiveId = '{0:X16}' -f (Get-Random -Maximum ([long]::MaxValue))
        Password = $Password; ForceChangePassword = $ForceChangePassword; BlockCredential = $false; Licenses = @(); ProxyAddresses = @(); AlternateEmailAddresses = @()
        WhenCreated = (Get-Date).ToUniversalTime().ToString('o') }
    foreach ($field in $script:ProfileFields) { if ($PSBoundParameters.ContainsKey($field)) { $user[$field] = $PSBoundParameters[$field] } }
    $user.PasswordNeverExpires = $PasswordNeverExpires; $user.StrongPasswordRequired = $StrongPasswordRequired
    $tenant.Users += $user
    Save-Tenant $tenant
    if ($LicenseAssignment) { Set-MsolUserLicense -UserPrincipalName $UserPrincipalName -AddLicenses $LicenseAssignment }
    $created = ConvertTo-MsolUser (Find-User (Read-Tenant) $UserPrincipalName)
    $created | Add-Member -NotePropertyName Password -NotePropertyValue $Password -PassThru
}

function Set-MsolUser {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true)][string]$UserPrincipalName, [string]$DisplayName, [string]$FirstName, [string]$LastName,
        [string]$Title, [string]$Department, [string]$Office, [string]$StreetAddress, [string]$PostalCode, [string]$City,
        [string]$State, [string]$Country, [string]$PhoneNumber, [string]$MobilePhone, [string]$Fax, [string]$UsageLocation,
        [bool]$PasswordNeverExpires, [bool]$StrongPasswordRequired)
    $tenant = Use-Tenant
    $user = Find-User $tenant $UserPrincipalName
    foreach ($field in $script:ProfileFields) { if ($PSBoundParameters.ContainsKey($field)) { $user[$field] = $PSBoundParameters[$field] } }
    Save-Tenant $tenant
}

function Remove-MsolUser {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true)][string]$UserPrincipalName, [switch]$Force)
    $tenant = Use-Tenant
    $user = Find-User $tenant $UserPrincipalName
    $user.SoftDeletionTimestamp = (Get-Date).ToUniversalTime().ToString('o')
    Save-Tenant $tenant
}

function Restore-MsolUser {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true)][string]$UserPrincipalName, [string]$NewUserPrincipalName, [switch]$AutoReconcileProxyConflicts)
    $tenant = Use-Tenant
    $user = Find-User $tenant $UserPrincipalName -Deleted
    $name = if ($NewUserPrincipalName) { $NewUserPrincipalName } else { $UserPrincipalName }
    if ($tenant.Users | Where-Object { $_.UserPrincipalName -eq $name -and -not $_.SoftDeletionTimestamp }) {
        throw "The value specified for the UserPrincipalName is already in use: $name."
    }
    $user.UserPrincipalName = $name
    $user.SoftDeletionTimestamp = $null
    Save-Tenant $tenant
}

function Set-MsolUserPassword {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true)][string]$UserPrincipalName, [string]$NewPassword, [bool]$ForceChangePassword = $true)
    $tenant = Use-Tenant
    $user = Find-User $tenant $UserPrincipalName
    if ([string]::IsNullOrEmpty($NewPassword)) { $NewPassword = New-Password }
    $user.Password = $NewPassword
    $user.ForceChangePassword = $ForceChangePassword
    Save-Tenant $tenant
    $NewPassword
}

function Set-MsolUserLicense {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true)][string]$UserPrincipalName, [string[]]$AddLicenses)
    $tenant = Use-Tenant
    $user = Find-User $tenant $UserPrincipalName
    foreach ($sku in $AddLicenses) {
        if (-not ($tenant.AccountSkus | Where-Object { $_.AccountSkuId -eq $sku })) { throw "Invalid value for parameter. Parameter Name: AddLicenses, $sku." }
        if ([string]::IsNullOrEmpty($user.UsageLocation)) { throw 'You must provide a required property: Parameter name: UsageLocation' }
    }
    $user.Licenses = @(@($user.Licenses) + $AddLicenses | Select-Object -Unique)
    Save-Tenant $tenant
}

function Get-MsolAccountSku {
    [CmdletBinding()]
    param()
    $tenant = Use-Tenant
    foreach ($sku in $tenant.AccountSkus) {
        $consumed = @($tenant.Users | Where-Object { -not $_.SoftDeletionTimestamp -and @($_.Licenses) -contains $sku.AccountSkuId }).Count
        [pscustomobject]@{ PSTypeName = 'Microsoft.Online.Administration.AccountSku'; AccountName = $sku.AccountSkuId.Split(':')[0]
            AccountSkuId = $sku.AccountSkuId; SkuPartNumber = $sku.AccountSkuId.Split(':')[-1]; ActiveUnits = [int]$sku.ActiveUnits
            ConsumedUnits = $consumed; LockedOutUnits = 0; SuspendedUnits = 0; WarningUnits = 0 }
    }
}

function Get-MsolGroup {
    [CmdletBinding()]
    param([switch]$All)
    $tenant = Use-Tenant
    $tenant.Groups | ForEach-Object { ConvertTo-Object $_ 'Microsoft.Online.Administration.Group' 'Members' }
}

function Get-MsolGroupMember {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true)][string]$GroupObjectId, [switch]$All)
    $tenant = Use-Tenant
    foreach ($id in (Find-Group $tenant $GroupObjectId).Members) { ConvertTo-Member $tenant $id 'Microsoft.Online.Administration.GroupMember' 'GroupMemberType' }
}

function Add-MsolGroupMember {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true)][string]$GroupObjectId, [string]$GroupMemberType = 'User', [Parameter(Mandatory = $true)][string]$GroupMemberObjectId)
    $tenant = Use-Tenant
    $group = Find-Group $tenant $GroupObjectId
    $pool = if ($GroupMemberType -eq 'Group') { $tenant.Groups } else { $tenant.Users | Where-Object { -not $_.SoftDeletionTimestamp } }
    if (-not ($pool | Where-Object { $_.ObjectId -eq $GroupMemberObjectId })) { throw "Invalid value for parameter. Parameter Name: GroupMemberObjectId, $GroupMemberObjectId." }
    if (@($group.Members) -contains $GroupMemberObjectId) { throw 'The member you are trying to add is already a member of this group.' }
    $group.Members = @($group.Members) + $GroupMemberObjectId
    Save-Tenant $tenant
}

function Get-MsolRole {
    [CmdletBinding()]
    param([string]$RoleName)
    $tenant = Use-Tenant
    $roles = @($tenant.Roles | Where-Object { -not $RoleName -or $_.Name -eq $RoleName })
    if ($RoleName -and -not $roles) { throw "Role not found: $RoleName." }
    $roles | ForEach-Object { ConvertTo-Object $_ 'Microsoft.Online.Administration.Role' 'Members' }
}

function Get-MsolRoleMember {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true)][string]$RoleObjectId, [switch]$All)
    $tenant = Use-Tenant
    $role = $tenant.Roles | Where-Object { $_.ObjectId -eq $RoleObjectId }
    if (-not $role) { throw "Role not found: $RoleObjectId." }
    foreach ($id in $role.Members) { ConvertTo-Member $tenant $id 'Microsoft.Online.Administration.RoleMember' 'RoleMemberType' }
}

function Get-MsolUserRole {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true)][string]$UserPrincipalName)
    $tenant = Use-Tenant
    $user = Find-User $tenant $UserPrincipalName
    $tenant.Roles | Where-Object { @($_.Members) -contains $user.ObjectId } | ForEach-Object { ConvertTo-Object $_ 'Microsoft.Online.Administration.Role' 'Members' }
}
