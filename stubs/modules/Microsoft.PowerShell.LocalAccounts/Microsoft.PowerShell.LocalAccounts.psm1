# Stand-in for the local user and group cmdlets of Microsoft.PowerShell.LocalAccounts over one
# JSON file, <state>/localaccounts.json, where <state> is $env:PEE_STANDIN_STATE (default:
# pee-standin in the system temp folder):
#   { "MachineSid": "S-1-5-21-1-2-3", "NextRid": 1002,
#     "Users": [ { "Name": "alice", "FullName": "", "Description": "", "Enabled": true,
#                  "Sid": "S-1-5-21-1-2-3-1001", "PasswordHash": "<SHA-256 of the UTF-8 password, hex>",
#                  "PasswordLastSet": "2024-01-01T10:00:00" } ],
#     "Groups": [ { "Name": "Users", "Description": "", "Sid": "S-1-5-32-545", "Members": [ "S-1-5-21-1-2-3-1001" ] } ] }
# A new account gets the machine SID with the next relative id (a machine SID is made up when the
# file has none). Groups keep their members by SID, so a renamed account stays a member and a
# removed one leaves its groups. Names are matched without regard to case, as the account database
# does. A member is named "name", "<computer>\name" or by its SID; only this computer's accounts
# exist here.

function Read-AccountDatabase {
    $root = $env:PEE_STANDIN_STATE
    if ([string]::IsNullOrEmpty($root)) { $root = Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }
    $path = Join-Path $root 'localaccounts.json'
    $db = if (Test-Path -LiteralPath $path) { Get-Content -LiteralPath $path -Raw | ConvertFrom-Json -AsHashtable } else { [ordered]@{} }
    if (-not $db.MachineSid) { $db.MachineSid = 'S-1-5-21-' + ((1..3 | ForEach-Object { Get-Random -Minimum 100000000 -Maximum 2147483647 }) -join '-') }
    if (-not $db.NextRid) { $db.NextRid = 1001 }
    $db.Users = @($db.Users | Where-Object { $_ })
    $db.Groups = @($db.Groups | Where-Object { $_ })
    $db.Path = $path
    $db
}

function Save-AccountDatabase($Db) {
    $path = $Db.Path
    $Db.Remove('Path')
    New-Item -ItemType Directory -Path (Split-Path -Parent $path) -Force | Out-Null
    ConvertTo-Json -InputObject $Db -Depth 5 | Set-Content -LiteralPath $path
}

function Write-AccountError($Cmdlet, [string]$Message, [string]$Id, $Target, [string]$Category = 'ObjectNotFound') {
    $command = $Cmdlet.MyInvocation.MyCommand.Name.Replace('-', '')
    $Cmdlet.WriteError([System.Management.Automation.ErrorRecord]::new([System.InvalidOperationException]::new($Message),
        "$Id,Microsoft.PowerShell.Commands.${command}Command", $Category, $Target))
}

function Find-Account($Items, [string]$Name) {
    $Items | Where-Object { $_.Name -eq $Name } | Select-Object -First 1
}

function Find-User($Db, [string]$Name, $Cmdlet) {
    $user = Find-Account $Db.Users $Name
    if (-not $user) { Write-AccountError $Cmdlet "User $Name was not found." 'UserNotFound' $Name }
    $user
}

function Find-Group($Db, [string]$Name, $Cmdlet) {
    $group = Find-Account $Db.Groups $Name
    if (-not $group) { Write-AccountError $Cmdlet "Group $Name was not found." 'GroupNotFound' $Name }
    $group
}

# The local user a member name stands for, or $null.
function Resolve-Principal($Db, [string]$Member) {
    $name = $Member
    if ($Member -match '^(.*)\\(.+)$') {
        if (@('.', [Environment]::MachineName) -notcontains $Matches[1]) { return $null }
        $name = $Matches[2]
    }
    $Db.Users | Where-Object { $_.Name -eq $name -or $_.Sid -eq $Member } | Select-Object -First 1
}

function Set-AccountPassword($User, [securestring]$Password) {
    $plain = [System.Net.NetworkCredential]::new('', $Password).Password
    $User.PasswordHash = [Convert]::ToHexString([System.Security.Cryptography.SHA256]::HashData([System.Text.Encoding]::UTF8.GetBytes($plain)))
    $User.PasswordLastSet = (Get-Date).ToString('s')
}

function ConvertTo-LocalUser($User) {
    [PSCustomObject]@{
        PSTypeName = 'Microsoft.PowerShell.Commands.LocalUser'
        Name = $User.Name; FullName = $User.FullName; Description = $User.Description; Enabled = [bool]$User.Enabled
        SID = $User.Sid; PrincipalSource = 'Local'; ObjectClass = 'User'; PasswordLastSet = $User.PasswordLastSet
    }
}

function Get-LocalUser {
    [CmdletBinding()]
    param()
    (Read-AccountDatabase).Users | ForEach-Object { ConvertTo-LocalUser $_ }
}

function New-LocalUser {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Name, [Parameter(Mandatory = $true)][securestring]$Password, [string]$Description)
    $db = Read-AccountDatabase
    if (Find-Account (@($db.Users) + @($db.Groups)) $Name) { Write-AccountError $PSCmdlet "User $Name already exists." 'UserExists' $Name 'ResourceExists'; return }
    $user = [ordered]@{ Name = $Name; FullName = ''; Description = [string]$Description; Enabled = $true; Sid = $db.MachineSid + '-' + $db.NextRid }
    Set-AccountPassword $user $Password
    $db.NextRid = [int]$db.NextRid + 1
    $db.Users = @($db.Users) + $user
    Save-AccountDatabase $db
    ConvertTo-LocalUser $user
}

function Remove-LocalUser {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$Name)
    $db = Read-AccountDatabase
    foreach ($n in $Name) {
        $user = Find-User $db $n $PSCmdlet
        if (-not $user) { continue }
        $db.Users = @($db.Users | Where-Object { $_.Sid -ne $user.Sid })
        foreach ($group in $db.Groups) { $group.Members = @($group.Members | Where-Object { $_ -ne $user.Sid }) }
    }
    Save-AccountDatabase $db
}

function Set-UserEnabled([string[]]$Name, [bool]$Enabled, $Cmdlet) {
    $db = Read-AccountDatabase
    foreach ($n in $Name) {
        $user = Find-User $db $n $Cmdlet
        if ($user) { $user.Enabled = $Enabled }
    }
    Save-AccountDatabase $db
}

function Enable-LocalUser {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$Name)
    Set-UserEnabled $Name $true $PSCmdlet
}

function Disable-LocalUser {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$Name)
    Set-UserEnabled $Name $false $PSCmdlet
}

function Rename-LocalUser {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Name, [Parameter(Mandatory = $true, Position = 1)][string]$NewName)
    $db = Read-AccountDatabase
    $user = Find-User $db $Name $PSCmdlet
    if (-not $user) { return }
    $other = Find-Account (@($db.Users) + @($db.Groups)) $NewName
    if ($other -and $other.Sid -ne $user.Sid) { Write-AccountError $PSCmdlet "User $NewName already exists." 'NameInUse' $NewName 'ResourceExists'; return }
    $user.Name = $NewName
    Save-AccountDatabase $db
}

function Set-LocalUser {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Name, [securestring]$Password, [string]$FullName)
    $db = Read-AccountDatabase
    $user = Find-User $db $Name $PSCmdlet
    if (-not $user) { return }
    if ($PSBoundParameters.ContainsKey('Password')) { Set-AccountPassword $user $Password }
    if ($PSBoundParameters.ContainsKey('FullName')) { $user.FullName = $FullName }
    Save-AccountDatabase $db
}

function Get-LocalGroup {
    [CmdletBinding()]
    param()
    foreach ($group in (Read-AccountDatabase).Groups) {
        [PSCustomObject]@{
            PSTypeName = 'Microsoft.PowerShell.Commands.LocalGroup'
            Name = $group.Name; Description = $group.Description; SID = $group.Sid; PrincipalSource = 'Local'; ObjectClass = 'Group'
        }
    }
}

function Get-LocalGroupMember {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Group)
    $db = Read-AccountDatabase
    $found = Find-Group $db $Group $PSCmdlet
    foreach ($sid in @($found.Members | Where-Object { $_ })) {
        $user = $db.Users | Where-Object { $_.Sid -eq $sid } | Select-Object -First 1
        [PSCustomObject]@{
            PSTypeName = 'Microsoft.PowerShell.Commands.LocalPrincipal'
            Name = $(if ($user) { [Environment]::MachineName + '\' + $user.Name } else { $sid }); SID = $sid
            PrincipalSource = 'Local'; ObjectClass = 'User'
        }
    }
}

function Add-LocalGroupMember {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Group, [Parameter(Mandatory = $true, Position = 1)][string[]]$Member)
    $db = Read-AccountDatabase
    $found = Find-Group $db $Group $PSCmdlet
    if (-not $found) { return }
    foreach ($m in $Member) {
        $user = Resolve-Principal $db $m
        if (-not $user) { Write-AccountError $PSCmdlet "Principal $m was not found." 'PrincipalNotFound' $m; continue }
        if (@($found.Members) -contains $user.Sid) { Write-AccountError $PSCmdlet "$m is already a member of group $($found.Name)." 'MemberExists' $m 'ResourceExists'; continue }
        $found.Members = @($found.Members | Where-Object { $_ }) + $user.Sid
    }
    Save-AccountDatabase $db
}

function Remove-LocalGroupMember {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Group, [Parameter(Mandatory = $true, Position = 1)][string[]]$Member)
    $db = Read-AccountDatabase
    $found = Find-Group $db $Group $PSCmdlet
    if (-not $found) { return }
    foreach ($m in $Member) {
        $user = Resolve-Principal $db $m
        if (-not $user -or @($found.Members) -notcontains $user.Sid) { Write-AccountError $PSCmdlet "Member $m was not found in group $($found.Name)." 'MemberNotFound' $m; continue }
        $found.Members = @($found.Members | Where-Object { $_ -ne $user.Sid })
    }
    Save-AccountDatabase $db
}
