# Stand-in for the Exchange 2010 management cmdlets (snap-in Microsoft.Exchange.Management.PowerShell.E2010).
# State: JSON files under <state>/exchange, where <state> is $env:PEE_STANDIN_STATE (default:
# pee-standin in the system temp folder), so that what one call changes the next one sees:
#   organization.json           { "Name": "Contoso", "Guid": "...", "Domain": "contoso.com" }
#   servers/<Name>.json         { "Name": "EX1", "ServerRole": "Mailbox, ClientAccess, HubTransport",
#                                 "AdminDisplayVersion": "Version 14.3 (Build 123.4)" }
#   databases/<Name>.json       { "Name": "DB1", "Server": "EX1", "EdbFilePath": "...", "LogFolderPath": "...",
#                                 "Mounted": true, "CircularLoggingEnabled": false,
#                                 "AvailableNewMailboxSpace": 1048576, "IssueWarningQuota": "Unlimited",
#                                 "ProhibitSendQuota": 2147483648, "ProhibitSendReceiveQuota": "Unlimited" }
#                               (DatabaseSize is the length of the EDB file on this machine)
#   mailboxes/<Alias>.json      see Mailboxes.ps1; a mailbox with a DisconnectDate is disconnected
#   groups/<Alias>.json         distribution groups { "Name", "Alias", "DisplayName", "EmailAddresses",
#                                 "OrganizationalUnit", "Members": [ aliases ] }
#   addresslists/<Name>.json    global address lists { "Name", "RecipientFilter" (OPATH) }
#   exportrequests/<Alias>-<Name>.json   mailbox export requests
# Sizes are numbers of bytes, or "Unlimited". Names and addresses match without regard to case.

# Microsoft.Exchange.Data.ByteQuantifiedSize: a number of bytes, shown as "1.5 MB (1,572,864 bytes)".
class ByteQuantifiedSize {
    [uint64]$Bytes
    ByteQuantifiedSize([uint64]$bytes) { $this.Bytes = $bytes }
    [uint64] ToBytes() { return $this.Bytes }
    [uint64] ToKB() { return [uint64][math]::Floor($this.Bytes / 1KB) }
    [uint64] ToMB() { return [uint64][math]::Floor($this.Bytes / 1MB) }
    [uint64] ToGB() { return [uint64][math]::Floor($this.Bytes / 1GB) }
    [string] ToString() {
        $units = 'B', 'KB', 'MB', 'GB', 'TB'
        $value = [double]$this.Bytes
        $i = 0
        while ($value -ge 1024 -and $i -lt 4) { $value /= 1024; $i++ }
        return [string]::Format([cultureinfo]::InvariantCulture, '{0:0.###} {1} ({2:N0} bytes)', $value, $units[$i], $this.Bytes)
    }
}

# Unlimited<ByteQuantifiedSize>: a quota or size that may be "Unlimited".
class UnlimitedSize {
    [bool]$IsUnlimited
    [ByteQuantifiedSize]$Value
    [string] ToString() { if ($this.IsUnlimited) { return 'Unlimited' } return $this.Value.ToString() }
}

function ConvertTo-Size($Value) {
    $size = [UnlimitedSize]::new()
    $size.IsUnlimited = $null -eq $Value -or "$Value" -eq 'Unlimited'
    if (-not $size.IsUnlimited) { $size.Value = [ByteQuantifiedSize]::new([uint64]$Value) }
    $size
}

function Get-ExchangeStateFolder([string]$Name) {
    $root = $env:PEE_STANDIN_STATE
    if ([string]::IsNullOrEmpty($root)) { $root = Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }
    $folder = Join-Path (Join-Path $root 'exchange') $Name
    if (-not (Test-Path -LiteralPath $folder)) { New-Item -ItemType Directory -Path $folder -Force | Out-Null }
    $folder
}

# The records of one kind (a folder of JSON files), missing fields taking the given defaults.
function Get-StandInRecords([string]$Kind, [hashtable]$Defaults = @{}) {
    foreach ($file in Get-ChildItem -LiteralPath (Get-ExchangeStateFolder $Kind) -Filter '*.json' -File | Sort-Object Name) {
        $record = Get-Content -LiteralPath $file.FullName -Raw | ConvertFrom-Json
        foreach ($key in $Defaults.Keys) {
            if ($null -eq $record.$key) { $record | Add-Member -NotePropertyName $key -NotePropertyValue $Defaults[$key] -Force }
        }
        $record | Add-Member -NotePropertyName StateFile -NotePropertyValue $file.FullName -Force
        $record
    }
}

function Save-StandInRecord($Record, [string]$Kind, [string]$FileName) {
    $path = $Record.StateFile
    if (-not $path) { $path = Join-Path (Get-ExchangeStateFolder $Kind) ($FileName + '.json') }
    $Record | Select-Object -Property * -ExcludeProperty StateFile | ConvertTo-Json -Depth 6 | Set-Content -LiteralPath $path
}

function Get-OrganizationRecord {
    $path = Join-Path (Split-Path (Get-ExchangeStateFolder 'servers')) 'organization.json'
    if (-not (Test-Path -LiteralPath $path)) { throw 'The Exchange organization was not found: there is no organization.json in the stand-in state.' }
    Get-Content -LiteralPath $path -Raw | ConvertFrom-Json
}

# The domain controller the cmdlets say they asked: the one given, or this machine.
function Get-DomainControllerName([string]$DomainController) {
    if ($DomainController) { $DomainController } else { [Environment]::MachineName }
}

# Writes the error Exchange gives for an object it cannot find (ManagementObjectNotFoundException).
function Write-NotFound($Cmdlet, [string]$Identity, [string]$DomainController) {
    $Cmdlet.WriteError([System.Management.Automation.ErrorRecord]::new(
        [System.Management.Automation.ItemNotFoundException]::new("The operation couldn't be performed because object '$Identity' couldn't be found on '$(Get-DomainControllerName $DomainController)'."),
        'ManagementObjectNotFoundException', [System.Management.Automation.ErrorCategory]::NotSpecified, $Identity))
}

# "OU=Sales,DC=contoso,DC=com", "Sales" or "contoso.com/Sales" as a canonical name "contoso.com/Sales".
function ConvertTo-CanonicalOU([string]$OU, [string]$Domain) {
    if ([string]::IsNullOrEmpty($OU)) { return "$Domain/Users" }
    if ($OU -match '=') {
        $parts = $OU -split ','
        $names = @($parts | Where-Object { $_ -notmatch '^\s*DC=' } | ForEach-Object { $_.Substring($_.IndexOf('=') + 1) })
        [array]::Reverse($names)
        return (@((@($parts | Where-Object { $_ -match '^\s*DC=' } | ForEach-Object { $_.Substring($_.IndexOf('=') + 1) }) -join '.')) + $names) -join '/'
    }
    if ($OU.StartsWith("$Domain/", [StringComparison]::OrdinalIgnoreCase)) { $OU } else { "$Domain/" + $OU.Trim('/') }
}

# The distinguished name of the object Name in the canonical OU ("contoso.com/Users" is CN=Users).
function ConvertTo-DistinguishedName([string]$CanonicalOU, [string]$Name) {
    $parts = $CanonicalOU -split '/'
    $dn = 'CN=' + $Name
    for ($i = $parts.Count - 1; $i -ge 1; $i--) {
        $dn += ',' + $(if ($i -eq 1 -and $parts[$i] -eq 'Users') { 'CN=' } else { 'OU=' }) + $parts[$i]
    }
    $dn + ',' + (($parts[0] -split '\.' | ForEach-Object { "DC=$_" }) -join ',')
}

function Get-PrimarySmtpAddress($Record) {
    $primary = @($Record.EmailAddresses | Where-Object { $_ -cmatch '^SMTP:' }) | Select-Object -First 1
    if ($primary) { $primary.Substring(5) } else { '' }
}

# True when Identity names the recipient record (in the canonical OU): its alias, name, display
# name, account, UPN, GUIDs, canonical or distinguished name, or one of its addresses.
function Test-RecipientIdentity($Record, [string]$Identity, [string]$OU) {
    $id = $Identity.Trim()
    $address = $id -replace '^smtp:', ''
    $Record.Alias -eq $id -or $Record.Name -eq $id -or $Record.DisplayName -eq $id -or
        ($Record.SamAccountName -and $Record.SamAccountName -eq ($id -replace '^.*\\', '')) -or
        ($Record.UserPrincipalName -and $Record.UserPrincipalName -eq $id) -or
        "$($Record.Guid)" -eq $id -or "$($Record.ExchangeGuid)" -eq $id -or "$OU/$($Record.Name)" -eq $id -or
        (ConvertTo-DistinguishedName $OU $Record.Name) -eq $id -or
        (@($Record.EmailAddresses | ForEach-Object { $_ -replace '^\w+:', '' }) -contains $address)
}

. (Join-Path $PSScriptRoot 'Organization.ps1')
. (Join-Path $PSScriptRoot 'Mailboxes.ps1')
