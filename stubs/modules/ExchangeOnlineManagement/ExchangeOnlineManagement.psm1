# Stand-in for ExchangeOnlineManagement: the Exchange Online part of the one Office 365 tenant kept
# in <state>/office365/tenant.json (<state> is $env:PEE_STANDIN_STATE, default: pee-standin in the
# system temp folder), the file the MSOnline stand-in keeps the directory in. Exchange's part:
#   { "Organization": { "Name": "contoso.onmicrosoft.com", "Guid": "..." },
#     "Mailboxes": [ { "Name": "ann", "Alias": "ann", "DisplayName": "Ann Lee", "PrimarySmtpAddress": "ann@contoso.com",
#         "UserPrincipalName": "ann@contoso.com", "RecipientTypeDetails": "UserMailbox" (or SharedMailbox, RoomMailbox),
#         "Guid": "...", "ExchangeGuid": "...", "WhenCreated": "...", "WhenSoftDeleted": null,
#         "ForwardingSmtpAddress": null, "DeliverToMailboxAndForward": false, ...other Get-Mailbox properties...,
#         "Folders": [ { "Name": "Inbox", "FolderPath": "/Inbox", "FolderType": "Inbox", "ItemsInFolder": 3,
#                        "FolderSize": 2048, "Permissions": [ { "User": "Default", "AccessRights": [ "None" ] } ] } ],
#         "Permissions": [ { "User": "bob@contoso.com", "AccessRights": [ "FullAccess" ], "IsInherited": false } ],
#         "RecipientPermissions": [ { "Trustee": "bob@contoso.com", "AccessRights": [ "SendAs" ] } ],
#         "Logons": [ { ...the Get-LogonStatistics properties of one logon... } ] } ],
#     "DistributionGroups": [ { "Name": "Sales", "Alias": "sales", "PrimarySmtpAddress": "sales@contoso.com",
#         "Members": [ primary SMTP addresses ], "ManagedBy": [ names ], ... } ],
#     "RoleGroups": [ { "Name": "Organization Management", "Description": "...", "Members": [ names ], ... } ] }
# Folders under /Recoverable Items hold the deleted items. Sizes are bytes, shown as Exchange
# shows them ("2 KB (2,048 bytes)"). Connect-ExchangeOnline admits only the tenant's Administrator.

$script:Connected = $false
$script:Server = 'outlook.office365.com'

# What Exchange Online gives a mailbox it creates, and what a stored mailbox lacks.
$script:MailboxDefaults = [ordered]@{
    IsMailboxEnabled = $true; UseDatabaseQuotaDefaults = $false; UseDatabaseRetentionDefaults = $false
    IssueWarningQuota = 52613349376; ProhibitSendQuota = 53150220288; ProhibitSendReceiveQuota = 53687091200
    RecoverableItemsQuota = 32212254720; RecoverableItemsWarningQuota = 21474836480; CalendarLoggingQuota = 6442450944
    RulesQuota = 262144; MaxSendSize = 36700160; MaxReceiveSize = 37748736; HiddenFromAddressListsEnabled = $false
    ModerationEnabled = $false; RequireSenderAuthenticationEnabled = $false; SendModerationNotifications = 'Always'
    IsLinked = $false; HasPicture = $false; HasSpokenName = $false; IsPersonToPersonTextMessagingEnabled = $false
    IsMachineToPersonTextMessagingEnabled = $true; DeliverToMailboxAndForward = $false; ExchangeVersion = '0.20 (15.0.0.0)'
}
$script:GroupDefaults = [ordered]@{
    GroupType = 'Universal'; RecipientType = 'MailUniversalDistributionGroup'; RecipientTypeDetails = 'MailUniversalDistributionGroup'
    MemberJoinRestriction = 'Closed'; MemberDepartRestriction = 'Closed'; BypassNestedModerationEnabled = $false
    ModerationEnabled = $false; HiddenFromAddressListsEnabled = $false; RequireSenderAuthenticationEnabled = $true
    ReportToManagerEnabled = $false; ReportToOriginatorEnabled = $true; SendOofMessageToOriginatorEnabled = $false
    EmailAddressPolicyEnabled = $false; SendModerationNotifications = 'Always'; MaxSendSize = 'Unlimited'; MaxReceiveSize = 'Unlimited'
}

function Get-TenantFile {
    $root = $env:PEE_STANDIN_STATE
    if ([string]::IsNullOrEmpty($root)) { $root = Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }
    Join-Path (Join-Path $root 'office365') 'tenant.json'
}

function Read-Tenant {
    $file = Get-TenantFile
    if (-not (Test-Path -LiteralPath $file)) { return $null }
    $tenant = Get-Content -LiteralPath $file -Raw | ConvertFrom-Json -AsHashtable
    foreach ($key in 'Mailboxes', 'DistributionGroups', 'RoleGroups', 'Users', 'Domains') { if ($null -eq $tenant[$key]) { $tenant[$key] = @() } }
    if ($null -eq $tenant.Organization) { $tenant.Organization = @{} }
    $missing = @($tenant.Organization) + $tenant.Mailboxes + $tenant.DistributionGroups + $tenant.RoleGroups | Where-Object { -not $_.Guid }
    foreach ($o in $missing) { $o.Guid = [guid]::NewGuid().ToString() }
    foreach ($m in $tenant.Mailboxes | Where-Object { -not $_.ExchangeGuid }) { $m.ExchangeGuid = [guid]::NewGuid().ToString(); $missing += $m }
    foreach ($m in $tenant.Mailboxes) {
        foreach ($key in 'Folders', 'Permissions', 'RecipientPermissions', 'Logons', 'EmailAddresses') { $m[$key] = @($m[$key] | Where-Object { $_ }) }
        foreach ($f in $m.Folders) { $f.Permissions = @($f.Permissions | Where-Object { $_ }) }
    }
    foreach ($g in $tenant.DistributionGroups) { foreach ($key in 'Members', 'ManagedBy', 'ModeratedBy', 'EmailAddresses') { $g[$key] = @($g[$key] | Where-Object { $_ }) } }
    if ($missing) { Save-Tenant $tenant }
    $tenant
}

function Save-Tenant($tenant) {
    $tenant | ConvertTo-Json -Depth 10 | Set-Content -LiteralPath (Get-TenantFile)
}

function Use-Tenant {
    if (-not $script:Connected) { throw 'You must call the Connect-ExchangeOnline cmdlet before calling any other cmdlets.' }
    Read-Tenant
}

function Format-Size($Bytes) {
    if ($null -eq $Bytes -or $Bytes -is [string]) { return $Bytes }
    $units = 'B', 'KB', 'MB', 'GB', 'TB'; $value = [double]$Bytes; $i = 0
    while ($value -ge 1024 -and $i -lt 4) { $value /= 1024; $i++ }
    '{0} {1} ({2:N0} bytes)' -f [math]::Round($value, 2), $units[$i], [long]$Bytes
}

function Get-NotFound([string]$Identity) {
    "The operation couldn't be performed because object '$Identity' couldn't be found on '$script:Server'."
}

# The mailbox or group whose name, alias, display name, address or Guid is Identity.
function Find-Recipient($tenant, [string]$Identity, [string[]]$Kinds = @('Mailboxes', 'DistributionGroups'), [switch]$SoftDeleted) {
    foreach ($kind in $Kinds) {
        foreach ($r in $tenant[$kind]) {
            if ($kind -eq 'Mailboxes' -and [bool]$r.WhenSoftDeleted -ne [bool]$SoftDeleted) { continue }
            $names = @($r.Name, $r.Alias, $r.DisplayName, $r.PrimarySmtpAddress, $r.UserPrincipalName, $r.Guid) + @($r.EmailAddresses)
            if ($names -contains $Identity) { return $r }
        }
    }
    throw (Get-NotFound $Identity)
}

function Get-Address($recipient) {
    if ($recipient.PrimarySmtpAddress) { $recipient.PrimarySmtpAddress } else { $recipient.Name }
}

function ConvertTo-Object($record, [string]$TypeName, [string[]]$Except, $Defaults) {
    $o = [ordered]@{ PSTypeName = $TypeName }
    if ($Defaults) { foreach ($key in $Defaults.Keys) { $o[$key] = $Defaults[$key] } }
    foreach ($key in $record.Keys) { if ($Except -notcontains $key) { $o[$key] = $record[$key] } }
    $o
}

# The mailbox as Get-Mailbox shows it.
function ConvertTo-Mailbox($tenant, $mailbox) {
    $o = ConvertTo-Object $mailbox 'Microsoft.Exchange.Data.Directory.Management.Mailbox' @('Folders', 'Permissions', 'RecipientPermissions', 'Logons') $script:MailboxDefaults
    $user = $tenant.Users | Where-Object { $_.UserPrincipalName -eq $mailbox.UserPrincipalName } | Select-Object -First 1
    foreach ($key in 'IssueWarningQuota', 'ProhibitSendQuota', 'ProhibitSendReceiveQuota', 'RecoverableItemsQuota', 'RecoverableItemsWarningQuota',
        'CalendarLoggingQuota', 'RulesQuota', 'MaxSendSize', 'MaxReceiveSize') { $o[$key] = Format-Size $o[$key] }
    $o.Identity = $mailbox.Name; $o.RecipientType = 'UserMailbox'; $o.WindowsEmailAddress = $mailbox.PrimarySmtpAddress
    $o.IsShared = $mailbox.RecipientTypeDetails -eq 'SharedMailbox'; $o.IsResource = $mailbox.RecipientTypeDetails -in 'RoomMailbox', 'EquipmentMailbox'
    $o.MicrosoftOnlineServicesID = $mailbox.UserPrincipalName; $o.WindowsLiveID = $mailbox.UserPrincipalName
    $o.SKUAssigned = [bool]($user -and @($user.Licenses).Count); $o.ExternalDirectoryObjectId = $user.ObjectId; $o.WhenMailboxCreated = $mailbox.WhenCreated
    $o.EmailAddresses = @("SMTP:$($mailbox.PrimarySmtpAddress)") + @($mailbox.EmailAddresses | ForEach-Object { "smtp:$_" })
    if ($mailbox.ForwardingSmtpAddress) { $o.ForwardingSmtpAddress = "smtp:$($mailbox.ForwardingSmtpAddress)" }
    [pscustomobject]$o
}

function ConvertTo-Group($group) {
    $o = ConvertTo-Object $group 'Microsoft.Exchange.Data.Directory.Management.DistributionGroup' @('Members') $script:GroupDefaults
    $o.Identity = $group.Name; $o.WindowsEmailAddress = $group.PrimarySmtpAddress; $o.RunspaceId = $Host.Runspace.InstanceId
    $o.EmailAddresses = @("SMTP:$($group.PrimarySmtpAddress)") + @($group.EmailAddresses | ForEach-Object { "smtp:$_" })
    [pscustomobject]$o
}

function Connect-ExchangeOnline {
    [CmdletBinding()]
    param([pscredential]$Credential, [bool]$ShowBanner = $true)
    $tenant = Read-Tenant
    $script:Connected = $false
    $admin = if ($tenant) { $tenant.Administrator }
    if (-not $Credential -or -not $admin -or [string]::IsNullOrEmpty($admin.Password) -or $Credential.UserName -ne $admin.UserPrincipalName -or
        $Credential.GetNetworkCredential().Password -cne $admin.Password) {
        throw 'AADSTS50126: Error validating credentials due to invalid username or password.'
    }
    $script:Connected = $true
}

function Disconnect-ExchangeOnline {
    [CmdletBinding(SupportsShouldProcess = $true)]
    param()
    $script:Connected = $false
}

function Get-OrganizationConfig {
    [CmdletBinding()]
    param()
    $tenant = Use-Tenant
    [pscustomobject](ConvertTo-Object $tenant.Organization 'Microsoft.Exchange.Data.Directory.Management.OrganizationConfig')
}

function Get-Mailbox {
    [CmdletBinding()]
    param([Parameter(Position = 0)][ValidateNotNullOrEmpty()][string]$Identity, [string]$ResultSize = '1000', [switch]$SoftDeletedMailbox)
    $tenant = Use-Tenant
    if ($Identity) {
        try { $mailbox = Find-Recipient $tenant $Identity 'Mailboxes' -SoftDeleted:$SoftDeletedMailbox } catch { Write-Error -Message $_.Exception.Message -Category ObjectNotFound; return }
        return ConvertTo-Mailbox $tenant $mailbox
    }
    $found = $tenant.Mailboxes | Where-Object { [bool]$_.WhenSoftDeleted -eq [bool]$SoftDeletedMailbox }
    if ($ResultSize -ne 'Unlimited') { $found = $found | Select-Object -First ([int]$ResultSize) }
    $found | ForEach-Object { ConvertTo-Mailbox $tenant $_ }
}

function Set-Mailbox {
    [CmdletBinding(SupportsShouldProcess = $true)]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity, [AllowNull()][AllowEmptyString()][string]$ForwardingSmtpAddress,
        [bool]$DeliverToMailboxAndForward)
    $tenant = Use-Tenant
    $mailbox = Find-Recipient $tenant $Identity 'Mailboxes'
    if ($PSBoundParameters.ContainsKey('ForwardingSmtpAddress')) { $mailbox.ForwardingSmtpAddress = if ($ForwardingSmtpAddress) { $ForwardingSmtpAddress -replace '^smtp:' } }
    if ($PSBoundParameters.ContainsKey('DeliverToMailboxAndForward')) { $mailbox.DeliverToMailboxAndForward = $DeliverToMailboxAndForward }
    Save-Tenant $tenant
}

function New-Mailbox {
    [CmdletBinding(SupportsShouldProcess = $true)]
    param([Parameter(Mandatory = $true)][string]$Name, [string]$Alias, [switch]$Shared, [switch]$Room)
    $tenant = Use-Tenant
    if (-not $Alias) { $Alias = $Name -replace '[^A-Za-z0-9._-]' }
    $domain = ($tenant.Domains | Where-Object { $_.IsDefault } | Select-Object -First 1).Name
    if (-not $domain) { $domain = $tenant.Organization.Name }
    $PrimarySmtpAddress = "$Alias@$domain"
    foreach ($taken in $Name, $Alias, $PrimarySmtpAddress) {
        if ($tenant.Mailboxes + $tenant.DistributionGroups | Where-Object { @($_.Name, $_.Alias, $_.PrimarySmtpAddress) -contains $taken }) {
            throw "The name '$taken' is already being used. Please try another name."
        }
    }
    $calendar = @([ordered]@{ User = 'Default'; AccessRights = @('AvailabilityOnly') }, [ordered]@{ User = 'Anonymous'; AccessRights = @('None') })
    $folders = foreach ($f in 'Inbox', 'Sent Items', 'Deleted Items', 'Calendar', 'Contacts') {
        [ordered]@{ Name = $f; FolderPath = "/$f"; FolderType = $f -replace ' '; ItemsInFolder = 0; FolderSize = 0
            Permissions = $(if ($f -eq 'Calendar') { $calendar } else { @([ordered]@{ User = 'Default'; AccessRights = @('None') }, [ordered]@{ User = 'Anonymous'; AccessRights = @('None') }) }) }
    }
    $mailbox = [ordered]@{ Name = $Name; Alias = $Alias; DisplayName = $Name
        PrimarySmtpAddress = $PrimarySmtpAddress; UserPrincipalName = $PrimarySmtpAddress
        RecipientTypeDetails = $(if ($Room) { 'RoomMailbox' } elseif ($Shared) { 'SharedMailbox' } else { 'UserMailbox' })
        Guid = [guid]::NewGuid().ToString(); ExchangeGuid = [guid]::NewGuid().ToString(); WhenCreated = (Get-Date).ToUniversalTime().ToString('o')
        Folders = @($folders); Permissions = @([ordered]@{ User = 'NT AUTHORITY\SELF'; AccessRights = @('FullAccess', 'ReadPermission'); IsInherited = $false })
        RecipientPermissions = @([ordered]@{ Trustee = 'NT AUTHORITY\SELF'; AccessRights = @('SendAs') }) }
    foreach ($key in $script:MailboxDefaults.Keys) { $mailbox[$key] = $script:MailboxDefaults[$key] }
    $tenant.Mailboxes += $mailbox
    Save-Tenant $tenant
    ConvertTo-Mailbox $tenant $mailbox
}

function Remove-Mailbox {
    [CmdletBinding(SupportsShouldProcess = $true, ConfirmImpact = 'High')]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity)
    $tenant = Use-Tenant
    $mailbox = Find-Recipient $tenant $Identity 'Mailboxes'
    $now = (Get-Date).ToUniversalTime().ToString('o')
    $mailbox.WhenSoftDeleted = $now
    # Exchange Online removes the mailbox's user account with it.
    foreach ($user in $tenant.Users | Where-Object { $_.UserPrincipalName -eq $mailbox.UserPrincipalName -and -not $_.SoftDeletionTimestamp }) { $user.SoftDeletionTimestamp = $now }
    Save-Tenant $tenant
}

function Get-MailboxStatistics {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity)
    $tenant = Use-Tenant
    $mailbox = Find-Recipient $tenant $Identity 'Mailboxes'
    $live = @($mailbox.Folders | Where-Object { $_.FolderPath -notlike '/Recoverable Items*' })
    $deleted = @($mailbox.Folders | Where-Object { $_.FolderPath -like '/Recoverable Items*' })
    $size = [long]($live | Measure-Object FolderSize -Sum).Sum
    $quota = ConvertTo-Object $mailbox '' @() $script:MailboxDefaults
    $status = if ($size -ge $quota.ProhibitSendReceiveQuota) { 'MailboxDisabled' } elseif ($size -ge $quota.ProhibitSendQuota) { 'ProhibitSend' }
        elseif ($size -ge $quota.IssueWarningQuota) { 'IssueWarning' } else { 'BelowLimit' }
    [pscustomobject]@{ PSTypeName = 'Microsoft.Exchange.Management.MapiTasks.Presentation.MailboxStatistics'
        RunspaceId = $Host.Runspace.InstanceId; DisplayName = $mailbox.DisplayName; MailboxGuid = $mailbox.ExchangeGuid
        ItemCount = [long]($live | Measure-Object ItemsInFolder -Sum).Sum; TotalItemSize = Format-Size $size
        AssociatedItemCount = [long]($mailbox.Folders | Measure-Object AssociatedItems -Sum).Sum
        DeletedItemCount = [long]($deleted | Measure-Object ItemsInFolder -Sum).Sum; TotalDeletedItemSize = Format-Size ([long]($deleted | Measure-Object FolderSize -Sum).Sum)
        StorageLimitStatus = $status; LastLogonTime = $mailbox.LastLogonTime; LastLogoffTime = $mailbox.LastLogoffTime
        LastLoggedOnUserAccount = $mailbox.LastLoggedOnUserAccount; LegacyDN = $mailbox.LegacyExchangeDN; ObjectClass = 'Mailbox'
        DisconnectDate = $mailbox.WhenSoftDeleted; DisconnectReason = $(if ($mailbox.WhenSoftDeleted) { 'SoftDeleted' })
        Database = $mailbox.Database; DatabaseName = $mailbox.Database; ServerName = $mailbox.ServerName; OriginatingServer = $mailbox.ServerName
        MailboxTableIdentifier = $mailbox.MailboxTableIdentifier; MoveHistory = $null; IsQuarantined = $false; IsArchiveMailbox = $false
        IsMoveDestination = $false; Identity = $mailbox.ExchangeGuid; MapiIdentity = $mailbox.ExchangeGuid; IsValid = $true }
}

function Get-MailboxFolderStatistics {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity)
    $tenant = Use-Tenant
    $mailbox = Find-Recipient $tenant $Identity 'Mailboxes'
    foreach ($folder in $mailbox.Folders) {
        $tree = @($mailbox.Folders | Where-Object { $_.FolderPath -eq $folder.FolderPath -or $_.FolderPath -like "$($folder.FolderPath)/*" })
        [pscustomobject]@{ PSTypeName = 'Microsoft.Exchange.Management.Tasks.MailboxFolderConfiguration'
            Name = $folder.Name; FolderPath = $folder.FolderPath; FolderType = $folder.FolderType; ItemsInFolder = [long]$folder.ItemsInFolder
            FolderSize = Format-Size ([long]$folder.FolderSize); ItemsInFolderAndSubfolders = [long]($tree | Measure-Object ItemsInFolder -Sum).Sum
            FolderAndSubfolderSize = Format-Size ([long]($tree | Measure-Object FolderSize -Sum).Sum)
            Identity = $mailbox.Name + ($folder.FolderPath -replace '/', '\') }
    }
}

function Get-LogonStatistics {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity)
    $tenant = Use-Tenant
    $mailbox = Find-Recipient $tenant $Identity 'Mailboxes'
    foreach ($logon in $mailbox.Logons) {
        $o = ConvertTo-Object $logon 'Microsoft.Exchange.Management.MapiTasks.Presentation.LogonStatistics'
        $o.RunspaceId = $Host.Runspace.InstanceId; $o.Identity = $mailbox.ExchangeGuid; $o.MapiIdentity = $mailbox.ExchangeGuid
        $o.DatabaseName = $mailbox.Database; $o.ServerName = $mailbox.ServerName; $o.OriginatingServer = $mailbox.ServerName; $o.IsValid = $true
        [pscustomobject]$o
    }
}

function Get-DistributionGroup {
    [CmdletBinding()]
    param([Parameter(Position = 0)][ValidateNotNullOrEmpty()][string]$Identity, [string]$ResultSize = '1000')
    $tenant = Use-Tenant
    if ($Identity) {
        try { $group = Find-Recipient $tenant $Identity 'DistributionGroups' } catch { Write-Error -Message $_.Exception.Message -Category ObjectNotFound; return }
        return ConvertTo-Group $group
    }
    $found = $tenant.DistributionGroups
    if ($ResultSize -ne 'Unlimited') { $found = $found | Select-Object -First ([int]$ResultSize) }
    $found | ForEach-Object { ConvertTo-Group $_ }
}

function New-DistributionGroup {
    [CmdletBinding(SupportsShouldProcess = $true)]
    param([Parameter(Mandatory = $true)][string]$Name, [string]$Alias, [string]$PrimarySmtpAddress, [string[]]$ManagedBy,
        [bool]$ModerationEnabled, [string[]]$ModeratedBy, [switch]$IgnoreNamingPolicy)
    $tenant = Use-Tenant
    if (-not $Alias) { $Alias = $Name -replace '[^A-Za-z0-9._-]' }
    if (-not $PrimarySmtpAddress) { $PrimarySmtpAddress = "$Alias@" + ($tenant.Domains | Where-Object { $_.IsDefault } | Select-Object -First 1).Name }
    foreach ($taken in $Name, $Alias, $PrimarySmtpAddress) {
        if ($tenant.Mailboxes + $tenant.DistributionGroups | Where-Object { @($_.Name, $_.Alias, $_.PrimarySmtpAddress) -contains $taken }) {
            throw "The name '$taken' is already being used. Please try another name."
        }
    }
    $group = [ordered]@{ Name = $Name; Alias = $Alias; DisplayName = $Name
        PrimarySmtpAddress = $PrimarySmtpAddress; SamAccountName = $Alias; Guid = [guid]::NewGuid().ToString()
        ExternalDirectoryObjectId = [guid]::NewGuid().ToString(); WhenCreated = (Get-Date).ToUniversalTime().ToString('o')
        ManagedBy = @($ManagedBy | Where-Object { $_ } | ForEach-Object { (Find-Recipient $tenant $_ 'Mailboxes').Name })
        ModeratedBy = @($ModeratedBy | Where-Object { $_ } | ForEach-Object { (Find-Recipient $tenant $_ 'Mailboxes').Name })
        Members = @(); EmailAddresses = @() }
    foreach ($key in $script:GroupDefaults.Keys) { $group[$key] = $script:GroupDefaults[$key] }
    $group.ModerationEnabled = $ModerationEnabled
    $tenant.DistributionGroups += $group
    Save-Tenant $tenant
    ConvertTo-Group $group
}

function Set-DistributionGroup {
    [CmdletBinding(SupportsShouldProcess = $true)]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity, [string]$Name, [string]$Alias, [string]$DisplayName,
        [string]$PrimarySmtpAddress, [string[]]$EmailAddresses, [string[]]$ManagedBy, [bool]$BypassNestedModerationEnabled,
        [bool]$HiddenFromAddressListsEnabled, [ValidateSet('Open', 'Closed', 'ApprovalRequired')][string]$MemberJoinRestriction,
        [ValidateSet('Open', 'Closed')][string]$MemberDepartRestriction)
    $tenant = Use-Tenant
    $group = Find-Recipient $tenant $Identity 'DistributionGroups'
    foreach ($key in 'Name', 'Alias', 'DisplayName', 'BypassNestedModerationEnabled', 'HiddenFromAddressListsEnabled', 'MemberJoinRestriction', 'MemberDepartRestriction') {
        if ($PSBoundParameters.ContainsKey($key)) { $group[$key] = $PSBoundParameters[$key] }
    }
    if ($PSBoundParameters.ContainsKey('ManagedBy')) { $group.ManagedBy = @($ManagedBy | ForEach-Object { (Find-Recipient $tenant $_ 'Mailboxes').Name }) }
    if ($PSBoundParameters.ContainsKey('EmailAddresses')) {
        $primary = $EmailAddresses | Where-Object { $_ -clike 'SMTP:*' } | Select-Object -First 1
        if ($primary) { $group.PrimarySmtpAddress = $primary.Substring(5) }
        $group.EmailAddresses = @($EmailAddresses | ForEach-Object { $_ -replace '^smtp:' } | Where-Object { $_ -ne $group.PrimarySmtpAddress })
    }
    if ($PrimarySmtpAddress) {
        $group.EmailAddresses = @(@($group.EmailAddresses) + $group.PrimarySmtpAddress | Where-Object { $_ -and $_ -ne $PrimarySmtpAddress })
        $group.PrimarySmtpAddress = $PrimarySmtpAddress
    }
    Save-Tenant $tenant
}

function Remove-DistributionGroup {
    [CmdletBinding(SupportsShouldProcess = $true, ConfirmImpact = 'High')]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity)
    $tenant = Use-Tenant
    $group = Find-Recipient $tenant $Identity 'DistributionGroups'
    $tenant.DistributionGroups = @($tenant.DistributionGroups | Where-Object { $_.Guid -ne $group.Guid })
    Save-Tenant $tenant
}

function Get-DistributionGroupMember {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity, [string]$ResultSize = '1000')
    $tenant = Use-Tenant
    foreach ($address in (Find-Recipient $tenant $Identity 'DistributionGroups').Members) {
        $r = Find-Recipient $tenant $address
        $type = if ($r.RecipientTypeDetails) { $r.RecipientTypeDetails } else { 'MailUniversalDistributionGroup' }
        [pscustomobject]@{ PSTypeName = 'Microsoft.Exchange.Data.Directory.Management.ReducedRecipient'; Identity = $r.Name
            Name = $r.Name; DisplayName = $r.DisplayName; Alias = $r.Alias; PrimarySmtpAddress = $r.PrimarySmtpAddress
            RecipientType = $(if ($r.RecipientTypeDetails) { 'UserMailbox' } else { 'MailUniversalDistributionGroup' }); RecipientTypeDetails = $type }
    }
}

function Add-DistributionGroupMember {
    [CmdletBinding(SupportsShouldProcess = $true)]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity, [Parameter(Mandatory = $true)][string]$Member)
    $tenant = Use-Tenant
    $group = Find-Recipient $tenant $Identity 'DistributionGroups'
    $address = Get-Address (Find-Recipient $tenant $Member)
    if (@($group.Members) -contains $address) { throw "The recipient `"$Member`" is already a member of the group `"$($group.Name)`"." }
    $group.Members = @($group.Members) + $address
    Save-Tenant $tenant
}

function Remove-DistributionGroupMember {
    [CmdletBinding(SupportsShouldProcess = $true, ConfirmImpact = 'High')]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity, [Parameter(Mandatory = $true)][string]$Member)
    $tenant = Use-Tenant
    $group = Find-Recipient $tenant $Identity 'DistributionGroups'
    $address = Get-Address (Find-Recipient $tenant $Member)
    if (@($group.Members) -notcontains $address) { throw "The recipient `"$Member`" isn't a member of the group `"$($group.Name)`"." }
    $group.Members = @($group.Members | Where-Object { $_ -ne $address })
    Save-Tenant $tenant
}

function Get-RoleGroup {
    [CmdletBinding()]
    param([Parameter(Position = 0)][ValidateNotNullOrEmpty()][string]$Identity, [string]$ResultSize = '1000')
    $tenant = Use-Tenant
    $groups = $tenant.RoleGroups
    if ($Identity) {
        try { $groups = Find-Recipient $tenant $Identity 'RoleGroups' } catch { Write-Error -Message $_.Exception.Message -Category ObjectNotFound; return }
    }
    foreach ($g in $groups) {
        $o = ConvertTo-Object $g 'Microsoft.Exchange.Management.RbacTasks.RoleGroup'
        if (-not $o.DisplayName) { $o.DisplayName = $g.Name }
        $o.RunspaceId = $Host.Runspace.InstanceId; $o.Identity = $g.Name; $o.IsValid = $true
        if ($g.WhenChanged) { $o.WhenChangedUTC = ([datetime]$g.WhenChanged).ToUniversalTime() }
        if ($g.WhenCreated) { $o.WhenCreatedUTC = ([datetime]$g.WhenCreated).ToUniversalTime() }
        [pscustomobject]$o
    }
}

function Get-MailboxPermission {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity, [string]$User)
    $tenant = Use-Tenant
    $mailbox = Find-Recipient $tenant $Identity 'Mailboxes'
    $who = if ($User) { Get-Address (Find-Recipient $tenant $User 'Mailboxes') }
    foreach ($p in $mailbox.Permissions | Where-Object { -not $who -or $_.User -eq $who }) {
        [pscustomobject]@{ PSTypeName = 'Microsoft.Exchange.Management.RecipientTasks.MailboxAcePresentationObject'
            Identity = $mailbox.Name; User = $p.User; AccessRights = @($p.AccessRights); IsInherited = [bool]$p.IsInherited
            Deny = [bool]$p.Deny; InheritanceType = $(if ($p.InheritanceType) { $p.InheritanceType } else { 'All' }) }
    }
}

function Add-MailboxPermission {
    [CmdletBinding(SupportsShouldProcess = $true)]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity, [Parameter(Mandatory = $true)][string]$User,
        [Parameter(Mandatory = $true)][ValidateSet('ChangeOwner', 'ChangePermission', 'DeleteItem', 'ExternalAccount', 'FullAccess', 'ReadPermission')][string[]]$AccessRights,
        [string]$InheritanceType = 'All')
    $tenant = Use-Tenant
    $mailbox = Find-Recipient $tenant $Identity 'Mailboxes'
    $who = Get-Address (Find-Recipient $tenant $User 'Mailboxes')
    $entry = $mailbox.Permissions | Where-Object { $_.User -eq $who -and -not $_.IsInherited } | Select-Object -First 1
    if ($entry) { $entry.AccessRights = @(@($entry.AccessRights) + $AccessRights | Select-Object -Unique) }
    else { $mailbox.Permissions = @($mailbox.Permissions) + [ordered]@{ User = $who; AccessRights = $AccessRights; IsInherited = $false; Deny = $false; InheritanceType = $InheritanceType } }
    Save-Tenant $tenant
    Get-MailboxPermission -Identity $Identity -User $User
}

function Remove-MailboxPermission {
    [CmdletBinding(SupportsShouldProcess = $true, ConfirmImpact = 'High')]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity, [Parameter(Mandatory = $true)][string]$User,
        [Parameter(Mandatory = $true)][string[]]$AccessRights, [string]$InheritanceType = 'All')
    $tenant = Use-Tenant
    $mailbox = Find-Recipient $tenant $Identity 'Mailboxes'
    $who = Get-Address (Find-Recipient $tenant $User 'Mailboxes')
    $entry = $mailbox.Permissions | Where-Object { $_.User -eq $who -and -not $_.IsInherited -and -not (Compare-Object @($AccessRights) @($_.AccessRights) | Where-Object SideIndicator -eq '<=') } | Select-Object -First 1
    if (-not $entry) { throw "Can't remove the access control entry on the object '$($mailbox.Name)' for account '$who' because the ACE doesn't exist on the object." }
    $entry.AccessRights = @($entry.AccessRights | Where-Object { $AccessRights -notcontains $_ })
    $mailbox.Permissions = @($mailbox.Permissions | Where-Object { @($_.AccessRights).Count })
    Save-Tenant $tenant
}

# The mailbox and folder of a folder identity "<mailbox>:\<folder path>".
function Find-Folder($tenant, [string]$Identity) {
    $mailboxName, $path = $Identity -split ':\\', 2
    $mailbox = Find-Recipient $tenant $mailboxName 'Mailboxes'
    $path = '/' + ($path -replace '\\', '/').Trim('/')
    $folder = $mailbox.Folders | Where-Object { $_.FolderPath -eq $path } | Select-Object -First 1
    if (-not $folder) { throw (Get-NotFound $Identity) }
    $mailbox, $folder
}

# The permission entry of User (Default, Anonymous or a mailbox) on a folder.
function Get-FolderUser($tenant, [string]$User) {
    if ($User -in 'Default', 'Anonymous') { return [ordered]@{ User = $User } }
    $r = Find-Recipient $tenant $User 'Mailboxes'
    [ordered]@{ User = $r.DisplayName; SmtpAddress = $r.PrimarySmtpAddress }
}

function Get-MailboxFolderPermission {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity, [string]$User)
    $tenant = Use-Tenant
    $mailbox, $folder = Find-Folder $tenant $Identity
    $entries = @($folder.Permissions)
    if ($User) {
        $who = Get-FolderUser $tenant $User
        $entries = @($entries | Where-Object { $_.User -eq $who.User -and $_.SmtpAddress -eq $who.SmtpAddress })
        if (-not $entries) { throw "There is no existing permission entry found for user: $($who.User)." }
    }
    foreach ($p in $entries) {
        [pscustomobject]@{ PSTypeName = 'Microsoft.Exchange.Management.StoreTasks.MailboxFolderPermission'
            Identity = $Identity; FolderName = $folder.Name; User = $p.User; AccessRights = @($p.AccessRights) }
    }
}

function Add-MailboxFolderPermission {
    [CmdletBinding(SupportsShouldProcess = $true)]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity, [Parameter(Mandatory = $true)][string]$User,
        [Parameter(Mandatory = $true)][string[]]$AccessRights)
    $tenant = Use-Tenant
    $mailbox, $folder = Find-Folder $tenant $Identity
    $who = Get-FolderUser $tenant $User
    if ($folder.Permissions | Where-Object { $_.User -eq $who.User -and $_.SmtpAddress -eq $who.SmtpAddress }) {
        throw "An existing permission entry was found for user: $($who.User)."
    }
    $who.AccessRights = $AccessRights
    $folder.Permissions = @($folder.Permissions) + $who
    Save-Tenant $tenant
    Get-MailboxFolderPermission -Identity $Identity -User $User
}

function Remove-MailboxFolderPermission {
    [CmdletBinding(SupportsShouldProcess = $true, ConfirmImpact = 'High')]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity, [Parameter(Mandatory = $true)][string]$User)
    $tenant = Use-Tenant
    $mailbox, $folder = Find-Folder $tenant $Identity
    $who = Get-FolderUser $tenant $User
    $kept = @($folder.Permissions | Where-Object { $_.User -ne $who.User -or $_.SmtpAddress -ne $who.SmtpAddress })
    if ($kept.Count -eq @($folder.Permissions).Count) { throw "There is no existing permission entry found for user: $($who.User)." }
    $folder.Permissions = $kept
    Save-Tenant $tenant
}

function Get-RecipientPermission {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity, [string]$Trustee)
    $tenant = Use-Tenant
    $mailbox = Find-Recipient $tenant $Identity 'Mailboxes'
    $who = if ($Trustee) { Get-Address (Find-Recipient $tenant $Trustee 'Mailboxes') }
    foreach ($p in $mailbox.RecipientPermissions | Where-Object { -not $who -or $_.Trustee -eq $who }) {
        [pscustomobject]@{ PSTypeName = 'Microsoft.Exchange.Management.RecipientTasks.RecipientPermission'
            Identity = $mailbox.Name; Trustee = $p.Trustee; AccessControlType = 'Allow'; AccessRights = @($p.AccessRights)
            IsInherited = $false; InheritanceType = 'None' }
    }
}

function Add-RecipientPermission {
    [CmdletBinding(SupportsShouldProcess = $true, ConfirmImpact = 'High')]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity, [Parameter(Mandatory = $true)][string]$Trustee,
        [Parameter(Mandatory = $true)][ValidateSet('SendAs')][string[]]$AccessRights)
    $tenant = Use-Tenant
    $mailbox = Find-Recipient $tenant $Identity 'Mailboxes'
    $who = Get-Address (Find-Recipient $tenant $Trustee 'Mailboxes')
    if (-not ($mailbox.RecipientPermissions | Where-Object { $_.Trustee -eq $who })) {
        $mailbox.RecipientPermissions = @($mailbox.RecipientPermissions) + [ordered]@{ Trustee = $who; AccessRights = @('SendAs') }
        Save-Tenant $tenant
    }
    Get-RecipientPermission -Identity $Identity -Trustee $Trustee
}

function Remove-RecipientPermission {
    [CmdletBinding(SupportsShouldProcess = $true, ConfirmImpact = 'High')]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity, [Parameter(Mandatory = $true)][string]$Trustee,
        [Parameter(Mandatory = $true)][ValidateSet('SendAs')][string[]]$AccessRights)
    $tenant = Use-Tenant
    $mailbox = Find-Recipient $tenant $Identity 'Mailboxes'
    $who = Get-Address (Find-Recipient $tenant $Trustee 'Mailboxes')
    $kept = @($mailbox.RecipientPermissions | Where-Object { $_.Trustee -ne $who })
    if ($kept.Count -eq @($mailbox.RecipientPermissions).Count) {
        throw "Can't remove the access control entry on the object '$($mailbox.Name)' for account '$who' because the ACE doesn't exist on the object."
    }
    $mailbox.RecipientPermissions = $kept
    Save-Tenant $tenant
}
