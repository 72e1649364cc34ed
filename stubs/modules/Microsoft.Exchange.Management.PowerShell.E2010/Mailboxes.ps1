# Stand-in for the Exchange mailbox cmdlets: Get-/New-/Remove-/Connect-/Set-Mailbox,
# Get-MailboxStatistics, Get-MailboxFolderStatistics, Get-MailboxPermission,
# Set-MailboxAutoReplyConfiguration, New-/Get-MailboxExportRequest. One JSON file per mailbox in
# <state>/exchange/mailboxes/<Alias>.json:
#   { "Name": "John Smith", "Alias": "jsmith", "DisplayName": "John Smith", "FirstName": "John",
#     "LastName": "Smith", "SamAccountName": "jsmith", "UserPrincipalName": "jsmith@contoso.com",
#     "EmailAddresses": [ "SMTP:jsmith@contoso.com", "smtp:john@contoso.com" ], "Database": "DB1",
#     "OrganizationalUnit": "contoso.com/Users", "Guid": "...", "ExchangeGuid": "...",
#     "WhenCreated": "2020-01-01T10:00:00", "UseDatabaseQuotaDefaults": false,
#     "IssueWarningQuota": 1073741824, "ProhibitSendQuota": "Unlimited", "ProhibitSendReceiveQuota": "Unlimited",
#     "RulesQuota": 65536, "MaxSendSize": "Unlimited", "MaxReceiveSize": 10485760,
#     "ForwardingAddress": "Ann Wong", "ForwardingSmtpAddress": "smtp:a@b.com", "DeliverToMailboxAndForward": true,
#     "AutoReplyState": "Disabled", "DeletedItemCount": 0, "IsQuarantined": false,
#     "Folders": [ { "Name": "Inbox", "FolderPath": "/Inbox", "FolderType": "Inbox", "ItemsInFolder": 12, "FolderSize": 1048576 } ],
#     "Permissions": [ { "User": "CONTOSO\\bob", "AccessRights": [ "FullAccess" ], "IsInherited": false, "Deny": false } ],
#     "DisconnectDate": null, "DisconnectReason": null }
# A mailbox's size and item count are those of its folders.

function Get-MailboxRecords {
    $defaults = @{ EmailAddresses = @(); Database = ''; OrganizationalUnit = ''; WhenCreated = [datetime]'2000-01-01'
        UseDatabaseQuotaDefaults = $true; IssueWarningQuota = 'Unlimited'; ProhibitSendQuota = 'Unlimited'
        ProhibitSendReceiveQuota = 'Unlimited'; RulesQuota = 65536; MaxSendSize = 'Unlimited'; MaxReceiveSize = 'Unlimited'
        DeliverToMailboxAndForward = $false; AutoReplyState = 'Disabled'; DeletedItemCount = 0; IsQuarantined = $false
        Folders = @(); Permissions = @(); ExchangeVersion = '0.10 (14.0.100.0)' }
    foreach ($r in Get-StandInRecords 'mailboxes' $defaults) {
        if (-not $r.Alias) { $r | Add-Member -NotePropertyName Alias -NotePropertyValue ([IO.Path]::GetFileNameWithoutExtension($r.StateFile)) -Force }
        foreach ($field in 'Name', 'SamAccountName') { if (-not $r.$field) { $r | Add-Member -NotePropertyName $field -NotePropertyValue $r.Alias -Force } }
        if (-not $r.DisplayName) { $r | Add-Member -NotePropertyName DisplayName -NotePropertyValue $r.Name -Force }
        # A mailbox seeded without its GUIDs gets them now, and keeps them.
        if (-not $r.Guid -or -not $r.ExchangeGuid) {
            foreach ($field in 'Guid', 'ExchangeGuid') { if (-not $r.$field) { $r | Add-Member -NotePropertyName $field -NotePropertyValue ([guid]::NewGuid().ToString()) -Force } }
            Save-MailboxRecord $r
        }
        $r
    }
}

function Save-MailboxRecord($Record) { Save-StandInRecord $Record 'mailboxes' $Record.Alias }

function Get-MailboxOU($Record) { ConvertTo-CanonicalOU $Record.OrganizationalUnit (Get-OrganizationRecord).Domain }

# The connected mailbox (or, with -Disconnected, the disconnected one) that Identity names.
function Find-MailboxRecord([string]$Identity, [switch]$Disconnected) {
    Get-MailboxRecords | Where-Object { [bool]$_.DisconnectDate -eq [bool]$Disconnected } |
        Where-Object { Test-RecipientIdentity $_ $Identity (Get-MailboxOU $_) } | Select-Object -First 1
}

function Resolve-MailboxRecord($Cmdlet, [string]$Identity, [string]$DomainController) {
    $record = Find-MailboxRecord $Identity
    if (-not $record) { Write-NotFound $Cmdlet $Identity $DomainController }
    $record
}

function Get-FolderBytes($Record) { [uint64](@($Record.Folders | ForEach-Object { [uint64]$_.FolderSize }) | Measure-Object -Sum).Sum }

function ConvertTo-Mailbox($Record) {
    $ou = ConvertTo-CanonicalOU $Record.OrganizationalUnit (Get-OrganizationRecord).Domain
    [PSCustomObject]@{
        Name                       = $Record.Name
        Alias                      = $Record.Alias
        DisplayName                = $Record.DisplayName
        SamAccountName             = $Record.SamAccountName
        UserPrincipalName          = $Record.UserPrincipalName
        PrimarySmtpAddress         = Get-PrimarySmtpAddress $Record
        EmailAddresses             = @($Record.EmailAddresses)
        Database                   = $Record.Database
        ServerName                 = (Find-DatabaseRecord $Record.Database).Server
        Identity                   = "$ou/$($Record.Name)"
        OrganizationalUnit         = $ou
        DistinguishedName          = ConvertTo-DistinguishedName $ou $Record.Name
        Guid                       = [guid]$Record.Guid
        ExchangeGuid               = [guid]$Record.ExchangeGuid
        ExchangeVersion            = $Record.ExchangeVersion
        WhenCreated                = [datetime]$Record.WhenCreated
        RecipientType              = 'UserMailbox'
        RecipientTypeDetails       = 'UserMailbox'
        UseDatabaseQuotaDefaults   = [bool]$Record.UseDatabaseQuotaDefaults
        IssueWarningQuota          = ConvertTo-Size $Record.IssueWarningQuota
        ProhibitSendQuota          = ConvertTo-Size $Record.ProhibitSendQuota
        ProhibitSendReceiveQuota   = ConvertTo-Size $Record.ProhibitSendReceiveQuota
        RulesQuota                 = [ByteQuantifiedSize]::new([uint64]$Record.RulesQuota)
        MaxSendSize                = ConvertTo-Size $Record.MaxSendSize
        MaxReceiveSize             = ConvertTo-Size $Record.MaxReceiveSize
        ForwardingAddress          = $Record.ForwardingAddress
        ForwardingSmtpAddress      = $Record.ForwardingSmtpAddress
        DeliverToMailboxAndForward = [bool]$Record.DeliverToMailboxAndForward
    }
}

function Get-Mailbox {
    [CmdletBinding()]
    param([Parameter(Position = 0)][string]$Identity, [string]$Database, [string]$Server, [string]$ResultSize, [string]$DomainController)
    if ($Identity) {
        $record = Resolve-MailboxRecord $PSCmdlet $Identity $DomainController
        if ($record) { ConvertTo-Mailbox $record }
        return
    }
    $databases = Select-DatabaseNames $PSCmdlet $Database $Server $DomainController
    Get-MailboxRecords | Where-Object { -not $_.DisconnectDate -and $databases -contains $_.Database } | ForEach-Object { ConvertTo-Mailbox $_ }
}

function New-Mailbox {
    [CmdletBinding()]
    param(
        [Parameter(Mandatory = $true)][string]$Name, [string]$Alias, [Parameter(Mandatory = $true)][string]$UserPrincipalName,
        [Parameter(Mandatory = $true)][securestring]$Password, [string]$FirstName, [string]$LastName, [string]$DisplayName,
        [string]$SamAccountName, [string]$Database, [string]$OrganizationalUnit, [bool]$ResetPasswordOnNextLogon, [string]$DomainController
    )
    $org = Get-OrganizationRecord
    if (-not $Alias) { $Alias = $UserPrincipalName.Split('@')[0] }
    if (-not $Database) { $Database = (Get-DatabaseRecords | Select-Object -First 1).Name }
    if (-not (Resolve-DatabaseRecord $PSCmdlet $Database $DomainController)) { return }
    $ou = ConvertTo-CanonicalOU $OrganizationalUnit $org.Domain
    if (Get-MailboxRecords | Where-Object { $_.Alias -eq $Alias -or $_.Name -eq $Name -or $_.UserPrincipalName -eq $UserPrincipalName }) {
        throw "Active Directory operation failed on $(Get-DomainControllerName $DomainController). The object '$(ConvertTo-DistinguishedName $ou $Name)' already exists."
    }
    $record = [PSCustomObject]@{
        Name = $Name; Alias = $Alias; DisplayName = $(if ($DisplayName) { $DisplayName } else { $Name })
        FirstName = $FirstName; LastName = $LastName; SamAccountName = $(if ($SamAccountName) { $SamAccountName } else { $Alias })
        UserPrincipalName = $UserPrincipalName; EmailAddresses = @("SMTP:$Alias@$($org.Domain)"); Database = $Database
        OrganizationalUnit = $ou; Guid = [guid]::NewGuid().ToString(); ExchangeGuid = [guid]::NewGuid().ToString()
        WhenCreated = (Get-Date).ToString('s'); ResetPasswordOnNextLogon = $ResetPasswordOnNextLogon; UseDatabaseQuotaDefaults = $true
        Folders = @(foreach ($f in 'Inbox', 'Sent Items', 'Deleted Items', 'Drafts', 'Calendar', 'Contacts') {
            [PSCustomObject]@{ Name = $f; FolderPath = "/$f"; FolderType = $f -replace ' ', ''; ItemsInFolder = 0; FolderSize = 0 } })
        Permissions = @([PSCustomObject]@{ User = 'NT AUTHORITY\SELF'; AccessRights = @('FullAccess', 'ReadPermission'); IsInherited = $false; Deny = $false })
    }
    Save-MailboxRecord $record
    ConvertTo-Mailbox $record
}

# The mailbox and its user go; the mailbox stays in its database, disconnected, until the
# retention time ends.
function Remove-Mailbox {
    [CmdletBinding(SupportsShouldProcess = $true, ConfirmImpact = 'High')]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity, [string]$DomainController)
    $record = Resolve-MailboxRecord $PSCmdlet $Identity $DomainController
    if (-not $record -or -not $PSCmdlet.ShouldProcess($record.Name, 'Remove mailbox')) { return }
    $record | Add-Member -NotePropertyName DisconnectDate -NotePropertyValue (Get-Date).ToString('s') -Force
    $record | Add-Member -NotePropertyName DisconnectReason -NotePropertyValue 'Disabled' -Force
    Save-MailboxRecord $record
}

function Connect-Mailbox {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity, [Parameter(Mandatory = $true)][string]$Database,
        [string]$User, [string]$DomainController)
    if (-not (Resolve-DatabaseRecord $PSCmdlet $Database $DomainController)) { return }
    $record = Get-MailboxRecords | Where-Object { $_.DisconnectDate -and $_.Database -eq $Database -and
        ($_.DisplayName -eq $Identity -or "$($_.ExchangeGuid)" -eq $Identity) } | Select-Object -First 1
    if (-not $record) { throw "The disconnected mailbox '$Identity' couldn't be found in database '$Database'." }
    if ($User) { $record.SamAccountName = $User -replace '^.*\\', '' }
    $record.DisconnectDate = $null
    $record.DisconnectReason = $null
    Save-MailboxRecord $record
}

function Set-Mailbox {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity, [string]$ForwardingAddress,
        [string]$ForwardingSmtpAddress, [bool]$DeliverToMailboxAndForward, [string]$DomainController)
    $record = Resolve-MailboxRecord $PSCmdlet $Identity $DomainController
    if (-not $record) { return }
    if ($PSBoundParameters.ContainsKey('ForwardingAddress')) {
        $target = $null
        if ($ForwardingAddress) {
            $target = Get-Recipient -Identity $ForwardingAddress -DomainController $DomainController -ErrorAction SilentlyContinue
            if (-not $target) { Write-NotFound $PSCmdlet $ForwardingAddress $DomainController; return }
        }
        $record | Add-Member -NotePropertyName ForwardingAddress -NotePropertyValue $target.Name -Force
    }
    if ($PSBoundParameters.ContainsKey('ForwardingSmtpAddress')) {
        $value = if ($ForwardingSmtpAddress) { 'smtp:' + ($ForwardingSmtpAddress -replace '^smtp:', '') } else { $null }
        $record | Add-Member -NotePropertyName ForwardingSmtpAddress -NotePropertyValue $value -Force
    }
    if ($PSBoundParameters.ContainsKey('DeliverToMailboxAndForward')) { $record.DeliverToMailboxAndForward = $DeliverToMailboxAndForward }
    Save-MailboxRecord $record
}

# BelowLimit, IssueWarning, ProhibitSend or MailboxDisabled, by the quotas in force (the
# database's when the mailbox uses its defaults); NoChecking when there are none.
function Get-StorageLimitStatus($Record, [uint64]$Bytes) {
    $quotas = if ($Record.UseDatabaseQuotaDefaults) { Find-DatabaseRecord $Record.Database } else { $Record }
    $status = 'NoChecking'
    foreach ($q in @('IssueWarningQuota', 'IssueWarning'), @('ProhibitSendQuota', 'ProhibitSend'), @('ProhibitSendReceiveQuota', 'MailboxDisabled')) {
        $limit = ConvertTo-Size $quotas.($q[0])
        if ($limit.IsUnlimited) { continue }
        if ($Bytes -ge $limit.Value.Bytes) { $status = $q[1] } elseif ($status -eq 'NoChecking') { $status = 'BelowLimit' }
    }
    $status
}

function ConvertTo-MailboxStatistics($Record) {
    $bytes = Get-FolderBytes $Record
    [PSCustomObject]@{
        DisplayName        = $Record.DisplayName
        MailboxGuid        = [guid]$Record.ExchangeGuid
        Identity           = [guid]$Record.ExchangeGuid
        Database           = $Record.Database
        ServerName         = (Find-DatabaseRecord $Record.Database).Server
        ItemCount          = [int](@($Record.Folders | ForEach-Object { [int]$_.ItemsInFolder }) | Measure-Object -Sum).Sum
        TotalItemSize      = ConvertTo-Size $bytes
        DeletedItemCount   = [int]$Record.DeletedItemCount
        StorageLimitStatus = Get-StorageLimitStatus $Record $bytes
        IsQuarantined      = [bool]$Record.IsQuarantined
        DisconnectDate     = $(if ($Record.DisconnectDate) { [datetime]$Record.DisconnectDate } else { $null })
        DisconnectReason   = $Record.DisconnectReason
    }
}

function Get-MailboxStatistics {
    [CmdletBinding()]
    param([Parameter(Position = 0)][string]$Identity, [string]$Database, [string]$Server, [string]$DomainController)
    if ($Identity) {
        $record = Get-MailboxRecords | Where-Object { Test-RecipientIdentity $_ $Identity (Get-MailboxOU $_) } | Select-Object -First 1
        if (-not $record) { Write-NotFound $PSCmdlet $Identity $DomainController; return }
        return ConvertTo-MailboxStatistics $record
    }
    $databases = Select-DatabaseNames $PSCmdlet $Database $Server $DomainController
    Get-MailboxRecords | Where-Object { $databases -contains $_.Database } | ForEach-Object { ConvertTo-MailboxStatistics $_ }
}

function Get-MailboxFolderStatistics {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity, [string]$DomainController)
    $record = Resolve-MailboxRecord $PSCmdlet $Identity $DomainController
    if (-not $record) { return }
    foreach ($f in @($record.Folders)) {
        [PSCustomObject]@{
            Name = $f.Name; FolderPath = $f.FolderPath; FolderType = $f.FolderType; Identity = $record.Alias + '\' + $f.FolderPath.TrimStart('/')
            ItemsInFolder = [int]$f.ItemsInFolder; FolderSize = [ByteQuantifiedSize]::new([uint64]$f.FolderSize)
        }
    }
}

function Get-MailboxPermission {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity, [string]$DomainController)
    $record = Resolve-MailboxRecord $PSCmdlet $Identity $DomainController
    if (-not $record) { return }
    foreach ($p in @($record.Permissions)) {
        [PSCustomObject]@{ Identity = (ConvertTo-Mailbox $record).Identity; User = $p.User; AccessRights = @($p.AccessRights); IsInherited = [bool]$p.IsInherited; Deny = [bool]$p.Deny }
    }
}

function Set-MailboxAutoReplyConfiguration {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity,
        [ValidateSet('Enabled', 'Disabled', 'Scheduled')][string]$AutoReplyState, [string]$DomainController)
    $record = Resolve-MailboxRecord $PSCmdlet $Identity $DomainController
    if (-not $record) { return }
    if ($AutoReplyState) { $record.AutoReplyState = $AutoReplyState }
    Save-MailboxRecord $record
}

# True when the folder is one that a list of -IncludeFolders/-ExcludeFolders names: "Inbox",
# "Inbox/Projects", "#Inbox#" (the folder of that type), each with "/*" for its subfolders too.
function Test-FolderListed($Folder, $Folders, [string[]]$List) {
    foreach ($entry in $List) {
        $path = $entry.Trim()
        $subfolders = $path.EndsWith('/*')
        if ($subfolders) { $path = $path.Substring(0, $path.Length - 2) }
        if ($path -match '^#(.+)#$') { $path = (@($Folders | Where-Object { $_.FolderType -eq $Matches[1] }) | Select-Object -First 1).FolderPath } else { $path = '/' + $path.Trim('/') }
        if ($path -and ($Folder.FolderPath -eq $path -or ($subfolders -and $Folder.FolderPath -like "$path/*"))) { return $true }
    }
    $false
}

function ConvertTo-ExportRequest($Record) {
    [PSCustomObject]@{
        Name = $Record.Name; Identity = $Record.Mailbox + '\' + $Record.Name; Mailbox = $Record.Mailbox; FilePath = $Record.FilePath
        Status = $Record.Status; RequestGuid = [guid]$Record.RequestGuid; IncludeFolders = @($Record.IncludeFolders)
        ExcludeFolders = @($Record.ExcludeFolders); ContentFilter = $Record.ContentFilter
    }
}

# The export is done at once: FilePath receives the chosen folders of the mailbox (as JSON: the
# stand-in holds folders, not messages) and the request is stored as Completed.
function New-MailboxExportRequest {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true)][string]$Mailbox, [Parameter(Mandatory = $true)][string]$FilePath,
        [string[]]$IncludeFolders, [string[]]$ExcludeFolders, [string]$ContentFilter, [string]$Name = 'MailboxExport', [string]$DomainController)
    $record = Resolve-MailboxRecord $PSCmdlet $Mailbox $DomainController
    if (-not $record) { return }
    $folders = @($record.Folders | Where-Object { (-not $IncludeFolders -or (Test-FolderListed $_ $record.Folders $IncludeFolders)) -and
        -not ($ExcludeFolders -and (Test-FolderListed $_ $record.Folders $ExcludeFolders)) })
    [PSCustomObject]@{ Mailbox = Get-PrimarySmtpAddress $record; ContentFilter = $ContentFilter; Folders = $folders } |
        ConvertTo-Json -Depth 5 | Set-Content -LiteralPath $FilePath -ErrorAction Stop
    $request = [PSCustomObject]@{ Name = $Name; Mailbox = $record.Alias; FilePath = $FilePath; Status = 'Completed'; RequestGuid = [guid]::NewGuid().ToString()
        IncludeFolders = @($IncludeFolders); ExcludeFolders = @($ExcludeFolders); ContentFilter = $ContentFilter }
    Save-StandInRecord $request 'exportrequests' ($record.Alias + '-' + $Name)
    ConvertTo-ExportRequest $request
}

function Get-MailboxExportRequest {
    [CmdletBinding()]
    param([Parameter(Position = 0)][string]$Identity, [string]$Mailbox, [string]$DomainController)
    $alias = if ($Mailbox) { (Find-MailboxRecord $Mailbox).Alias }
    Get-StandInRecords 'exportrequests' | Where-Object { (-not $Identity -or ($_.Mailbox + '\' + $_.Name) -eq $Identity) -and (-not $Mailbox -or $_.Mailbox -eq $alias) } |
        ForEach-Object { ConvertTo-ExportRequest $_ }
}
