# Stand-in for the Exchange organization, server, database, recipient and address list cmdlets:
# Get-OrganizationConfig, Get-ExchangeServer, Get-MailboxDatabase, Set-MailboxDatabase,
# Mount-Database, Dismount-Database, Get-Recipient, Get-GlobalAddressList (state: see the .psm1).

function Get-OrganizationConfig {
    [CmdletBinding()]
    param([string]$DomainController)
    $org = Get-OrganizationRecord
    [PSCustomObject]@{ Name = $org.Name; Guid = [guid]$org.Guid; Identity = $org.Name }
}

function ConvertTo-ExchangeServer($Record) {
    $roles = @("$($Record.ServerRole)" -split ',\s*')
    [PSCustomObject]@{
        Name                     = $Record.Name
        Fqdn                     = $Record.Name + '.' + (Get-OrganizationRecord).Domain
        ServerRole               = $Record.ServerRole
        IsMailboxServer          = $roles -contains 'Mailbox'
        IsClientAccessServer     = $roles -contains 'ClientAccess'
        IsHubTransportServer     = $roles -contains 'HubTransport'
        IsEdgeServer             = $roles -contains 'Edge'
        IsUnifiedMessagingServer = $roles -contains 'UnifiedMessaging'
        AdminDisplayVersion      = $Record.AdminDisplayVersion
    }
}

function Get-ExchangeServer {
    [CmdletBinding()]
    param([Parameter(Position = 0)][string]$Identity, [string]$DomainController)
    $servers = @(Get-StandInRecords 'servers' @{ ServerRole = 'Mailbox'; AdminDisplayVersion = 'Version 14.3 (Build 123.4)' })
    if (-not $Identity) { return $servers | ForEach-Object { ConvertTo-ExchangeServer $_ } }
    $server = $servers | Where-Object { $_.Name -eq $Identity -or ($_.Name + '.' + (Get-OrganizationRecord).Domain) -eq $Identity } | Select-Object -First 1
    if (-not $server) { Write-NotFound $PSCmdlet $Identity $DomainController; return }
    ConvertTo-ExchangeServer $server
}

function Get-DatabaseRecords {
    Get-StandInRecords 'databases' @{ Mounted = $true; CircularLoggingEnabled = $false; AvailableNewMailboxSpace = 0
        IssueWarningQuota = 'Unlimited'; ProhibitSendQuota = 'Unlimited'; ProhibitSendReceiveQuota = 'Unlimited' }
}

function Find-DatabaseRecord([string]$Identity) {
    Get-DatabaseRecords | Where-Object { $_.Name -eq $Identity -or ($_.Server + '\' + $_.Name) -eq $Identity } | Select-Object -First 1
}

function Resolve-DatabaseRecord($Cmdlet, [string]$Identity, [string]$DomainController) {
    $record = Find-DatabaseRecord $Identity
    if (-not $record) { Write-NotFound $Cmdlet $Identity $DomainController }
    $record
}

function ConvertTo-MailboxDatabase($Record, [bool]$Status) {
    $database = [PSCustomObject]@{
        Name                     = $Record.Name
        Identity                 = $Record.Name
        Server                   = $Record.Server
        EdbFilePath              = $Record.EdbFilePath
        LogFolderPath            = $Record.LogFolderPath
        CircularLoggingEnabled   = [bool]$Record.CircularLoggingEnabled
        IssueWarningQuota        = ConvertTo-Size $Record.IssueWarningQuota
        ProhibitSendQuota        = ConvertTo-Size $Record.ProhibitSendQuota
        ProhibitSendReceiveQuota = ConvertTo-Size $Record.ProhibitSendReceiveQuota
        Mounted                  = $null
        DatabaseSize             = $null
        AvailableNewMailboxSpace = $null
    }
    # As on Exchange, the run-time state is read only with -Status, and sizes only of a mounted database.
    if ($Status) { $database.Mounted = [bool]$Record.Mounted }
    if ($Status -and $Record.Mounted) {
        $edb = if ($Record.EdbFilePath) { Get-Item -LiteralPath $Record.EdbFilePath -ErrorAction SilentlyContinue }
        $database.DatabaseSize = [ByteQuantifiedSize]::new($(if ($edb) { [uint64]$edb.Length } else { 0 }))
        $database.AvailableNewMailboxSpace = [ByteQuantifiedSize]::new([uint64]$Record.AvailableNewMailboxSpace)
    }
    $database
}

function Get-MailboxDatabase {
    [CmdletBinding(DefaultParameterSetName = 'Identity')]
    param(
        [Parameter(Position = 0, ParameterSetName = 'Identity')][string]$Identity,
        [Parameter(Mandatory = $true, ParameterSetName = 'Server')][string]$Server,
        [switch]$Status,
        [string]$DomainController
    )
    if ($Identity) {
        $record = Resolve-DatabaseRecord $PSCmdlet $Identity $DomainController
        if ($record) { ConvertTo-MailboxDatabase $record $Status }
        return
    }
    $names = Select-DatabaseNames $PSCmdlet '' $Server $DomainController
    Get-DatabaseRecords | Where-Object { $names -contains $_.Name } | ForEach-Object { ConvertTo-MailboxDatabase $_ $Status }
}

# The names of the databases that -Database and -Server choose (all when neither is given).
function Select-DatabaseNames($Cmdlet, [string]$Database, [string]$Server, [string]$DomainController) {
    if ($Database -and -not (Resolve-DatabaseRecord $Cmdlet $Database $DomainController)) { return }
    if ($Server -and -not (Get-ExchangeServer -Identity $Server -ErrorAction SilentlyContinue)) { Write-NotFound $Cmdlet $Server $DomainController; return }
    Get-DatabaseRecords | Where-Object { (-not $Database -or $_.Name -eq $Database) -and (-not $Server -or $_.Server -eq ($Server -replace '\..*$', '')) } | ForEach-Object { $_.Name }
}

function Set-MailboxDatabase {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity, [bool]$CircularLoggingEnabled, [string]$DomainController)
    $record = Resolve-DatabaseRecord $PSCmdlet $Identity $DomainController
    if (-not $record) { return }
    if ($PSBoundParameters.ContainsKey('CircularLoggingEnabled')) { $record.CircularLoggingEnabled = $CircularLoggingEnabled }
    Save-StandInRecord $record 'databases' $record.Name
}

function Mount-Database {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity, [string]$DomainController)
    $record = Resolve-DatabaseRecord $PSCmdlet $Identity $DomainController
    if (-not $record) { return }
    # Mounting a database whose EDB file is not there starts a new, empty one.
    if ($record.EdbFilePath -and -not (Test-Path -LiteralPath $record.EdbFilePath)) {
        New-Item -ItemType File -Path $record.EdbFilePath -ErrorAction Stop | Out-Null
    }
    $record.Mounted = $true
    Save-StandInRecord $record 'databases' $record.Name
}

function Dismount-Database {
    [CmdletBinding(SupportsShouldProcess = $true, ConfirmImpact = 'High')]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity, [string]$DomainController)
    $record = Resolve-DatabaseRecord $PSCmdlet $Identity $DomainController
    if (-not $record -or -not $PSCmdlet.ShouldProcess($record.Name, 'Dismount database')) { return }
    $record.Mounted = $false
    Save-StandInRecord $record 'databases' $record.Name
}

function ConvertTo-Recipient($Record, [string]$RecipientType, [string]$Domain) {
    $ou = ConvertTo-CanonicalOU $Record.OrganizationalUnit $Domain
    [PSCustomObject]@{
        Name                          = $Record.Name
        Alias                         = $Record.Alias
        DisplayName                   = $Record.DisplayName
        FirstName                     = $Record.FirstName
        LastName                      = $Record.LastName
        SamAccountName                = $Record.SamAccountName
        PrimarySmtpAddress            = Get-PrimarySmtpAddress $Record
        EmailAddresses                = @($Record.EmailAddresses)
        Identity                      = "$ou/$($Record.Name)"
        OrganizationalUnit            = $ou
        DistinguishedName             = ConvertTo-DistinguishedName $ou $Record.Name
        RecipientType                 = $RecipientType
        WhenCreated                   = [datetime]$Record.WhenCreated
        Guid                          = [guid]$Record.Guid
        HiddenFromAddressListsEnabled = [bool]$Record.HiddenFromAddressListsEnabled
    }
}

# Mailboxes that are not disconnected, and distribution groups, as recipients.
function Get-RecipientObjects {
    $domain = (Get-OrganizationRecord).Domain
    Get-MailboxRecords | Where-Object { -not $_.DisconnectDate } | ForEach-Object { ConvertTo-Recipient $_ 'UserMailbox' $domain }
    Get-StandInRecords 'groups' @{ EmailAddresses = @(); Members = @(); WhenCreated = [datetime]'2000-01-01'; Guid = [guid]::Empty } | ForEach-Object {
        if (-not $_.Name) { $_ | Add-Member -NotePropertyName Name -NotePropertyValue $_.Alias -Force }
        if (-not $_.DisplayName) { $_ | Add-Member -NotePropertyName DisplayName -NotePropertyValue $_.Name -Force }
        ConvertTo-Recipient $_ 'MailUniversalDistributionGroup' $domain
    }
}

function Get-Recipient {
    [CmdletBinding()]
    param([Parameter(Position = 0)][string]$Identity, [string]$RecipientPreviewFilter, [string]$ResultSize, [string]$DomainController)
    $recipients = @(Get-RecipientObjects)
    if ($Identity) {
        $found = $recipients | Where-Object { Test-RecipientIdentity $_ $Identity $_.OrganizationalUnit } | Select-Object -First 1
        if (-not $found) { Write-NotFound $PSCmdlet $Identity $DomainController }
        return $found
    }
    if ($RecipientPreviewFilter) {
        # An OPATH filter ("(Alias -ne $null) -and (RecipientType -eq 'UserMailbox')") reads as
        # PowerShell once each property name before an operator is read off the recipient.
        $text = [regex]::Replace($RecipientPreviewFilter, '(?<![$\w.''-])([A-Za-z]\w*)(?=\s+-(eq|ne|like|notlike|gt|lt|ge|le)\b)', '$$_.$1')
        $filter = [scriptblock]::Create($text)
        $recipients = @($recipients | Where-Object $filter)
    }
    $recipients | Sort-Object Name
}

function Get-GlobalAddressList {
    [CmdletBinding()]
    param([Parameter(Position = 0)][string]$Identity, [string]$DomainController)
    $lists = @(Get-StandInRecords 'addresslists' @{ RecipientFilter = '' } | ForEach-Object {
        [PSCustomObject]@{ Name = $_.Name; Identity = '\' + $_.Name; RecipientFilter = $_.RecipientFilter }
    })
    if (-not $Identity) { return $lists }
    $list = $lists | Where-Object { $_.Name -eq $Identity.TrimStart('\') } | Select-Object -First 1
    if (-not $list) { Write-NotFound $PSCmdlet $Identity $DomainController }
    $list
}
