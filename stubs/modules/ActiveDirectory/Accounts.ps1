# Stand-in for the ActiveDirectory cmdlets of users, computers, groups and other objects (see
# ActiveDirectory.psm1 for the state they keep). Identity takes a DistinguishedName, ObjectGUID,
# SID, SamAccountName or an object the cmdlets returned; -Properties is accepted and every stored
# attribute is returned.

function Get-ADUser {
    [CmdletBinding(DefaultParameterSetName = 'Filter')]
    param([Parameter(ParameterSetName = 'Identity', Mandatory, Position = 0, ValueFromPipeline)]$Identity,
        [Parameter(ParameterSetName = 'Filter', Mandatory)][string]$Filter, [string]$SearchBase, [string]$SearchScope,
        [string[]]$Properties, [string]$Server, [pscredential]$Credential)
    process { Get-ADObjectsOf 'user' $PSBoundParameters }
}

function Get-ADComputer {
    [CmdletBinding(DefaultParameterSetName = 'Filter')]
    param([Parameter(ParameterSetName = 'Identity', Mandatory, Position = 0, ValueFromPipeline)]$Identity,
        [Parameter(ParameterSetName = 'Filter', Mandatory)][string]$Filter, [string]$SearchBase, [string]$SearchScope,
        [string[]]$Properties, [string]$Server, [pscredential]$Credential)
    process { Get-ADObjectsOf 'computer' $PSBoundParameters }
}

function Get-ADGroup {
    [CmdletBinding(DefaultParameterSetName = 'Filter')]
    param([Parameter(ParameterSetName = 'Identity', Mandatory, Position = 0, ValueFromPipeline)]$Identity,
        [Parameter(ParameterSetName = 'Filter', Mandatory)][string]$Filter, [string]$SearchBase, [string]$SearchScope,
        [string[]]$Properties, [string]$Server, [pscredential]$Credential)
    process { Get-ADObjectsOf 'group' $PSBoundParameters }
}

function Get-ADObject {
    [CmdletBinding(DefaultParameterSetName = 'Filter')]
    param([Parameter(ParameterSetName = 'Identity', Mandatory, Position = 0, ValueFromPipeline)]$Identity,
        [Parameter(ParameterSetName = 'Filter', Mandatory)][string]$Filter, [string]$SearchBase, [string]$SearchScope,
        [switch]$IncludeDeletedObjects, [string[]]$Properties, [string]$Server, [pscredential]$Credential)
    process { Get-ADObjectsOf $null $PSBoundParameters }
}

function New-ADUser {
    [CmdletBinding()]
    param([Parameter(Mandatory, Position = 0)][string]$Name, [string]$SamAccountName, [string]$UserPrincipalName, [string]$Path,
        [string]$ProfilePath, [string]$HomeDirectory, [string]$Title, [string]$Department, [string]$Company, [string]$Description,
        [bool]$Enabled, [securestring]$AccountPassword, [switch]$PassThru, [string]$Server, [pscredential]$Credential)
    $s = Connect-AD $Server $Credential
    if ($Enabled -and -not $AccountPassword) { throw 'The password does not meet the length, complexity, or history requirement of the domain.' }
    if (-not $Path) { $Path = "CN=Users,$($s.DN)" }
    $r = New-ADRecord $s 'user' $Name $Path @{ SamAccountName = $SamAccountName; UserPrincipalName = $UserPrincipalName; ProfilePath = $ProfilePath
        HomeDirectory = $HomeDirectory; Title = $Title; Department = $Department; Company = $Company; Description = $Description
        Enabled = $Enabled; LockedOut = $false; LogonCount = 0; pwdLastSet = 0 }
    if ($AccountPassword) { Set-ADPassword $r $AccountPassword }
    Save-ADState $s
    if ($PassThru) { ConvertTo-ADOutput $s $r }
}

function New-ADComputer {
    [CmdletBinding()]
    param([Parameter(Mandatory, Position = 0)][string]$Name, [string]$SamAccountName, [string]$Path, [string]$DNSHostName,
        [string]$OperatingSystem, [string]$Description, [bool]$Enabled = $true, [switch]$PassThru, [string]$Server, [pscredential]$Credential)
    $s = Connect-AD $Server $Credential
    if (-not $Path) { $Path = "CN=Computers,$($s.DN)" }
    if (-not $SamAccountName) { $SamAccountName = "$Name$" }
    $r = New-ADRecord $s 'computer' $Name $Path @{ SamAccountName = $SamAccountName; DNSHostName = $DNSHostName
        OperatingSystem = $OperatingSystem; Description = $Description; Enabled = $Enabled }
    Save-ADState $s
    if ($PassThru) { ConvertTo-ADOutput $s $r }
}

function New-ADGroup {
    [CmdletBinding()]
    param([Parameter(Mandatory, Position = 0)][string]$Name, [Parameter(Mandatory)][ValidateSet('DomainLocal', 'Global', 'Universal')][string]$GroupScope,
        [ValidateSet('Security', 'Distribution')][string]$GroupCategory = 'Security', [string]$SamAccountName, [string]$Path,
        [string]$Description, [switch]$PassThru, [string]$Server, [pscredential]$Credential)
    $s = Connect-AD $Server $Credential
    if (-not $Path) { $Path = "CN=Users,$($s.DN)" }
    if (-not $SamAccountName) { $SamAccountName = $Name }
    $r = New-ADRecord $s 'group' $Name $Path @{ SamAccountName = $SamAccountName; GroupScope = $GroupScope; GroupCategory = $GroupCategory
        Description = $Description; Member = @() }
    Save-ADState $s
    if ($PassThru) { ConvertTo-ADOutput $s $r }
}

function New-ADObject {
    [CmdletBinding()]
    param([Parameter(Mandatory, Position = 0)][string]$Name, [Parameter(Mandatory, Position = 1)][string]$Type, [string]$Path,
        [string]$Description, [switch]$PassThru, [string]$Server, [pscredential]$Credential)
    $s = Connect-AD $Server $Credential
    if (-not $Path) { $Path = $s.DN }
    $r = New-ADRecord $s $Type $Name $Path @{ Description = $Description }
    Save-ADState $s
    if ($PassThru) { ConvertTo-ADOutput $s $r }
}

function Remove-ADUser {
    [CmdletBinding(SupportsShouldProcess, ConfirmImpact = 'High')]
    param([Parameter(Mandatory, Position = 0, ValueFromPipeline)]$Identity, [string]$Server, [pscredential]$Credential)
    process { $s = Connect-AD $Server $Credential; $r = Find-ADRecord $s $Identity 'user'; if ($PSCmdlet.ShouldProcess($r.DistinguishedName, 'Remove')) { Remove-ADRecord $s $r } }
}

function Remove-ADComputer {
    [CmdletBinding(SupportsShouldProcess, ConfirmImpact = 'High')]
    param([Parameter(Mandatory, Position = 0, ValueFromPipeline)]$Identity, [string]$Server, [pscredential]$Credential)
    process { $s = Connect-AD $Server $Credential; $r = Find-ADRecord $s $Identity 'computer'; if ($PSCmdlet.ShouldProcess($r.DistinguishedName, 'Remove')) { Remove-ADRecord $s $r } }
}

function Remove-ADGroup {
    [CmdletBinding(SupportsShouldProcess, ConfirmImpact = 'High')]
    param([Parameter(Mandatory, Position = 0, ValueFromPipeline)]$Identity, [string]$Server, [pscredential]$Credential)
    process { $s = Connect-AD $Server $Credential; $r = Find-ADRecord $s $Identity 'group'; if ($PSCmdlet.ShouldProcess($r.DistinguishedName, 'Remove')) { Remove-ADRecord $s $r } }
}

# Changes one attribute of one account and saves the directory.
function Update-ADAccount($Identity, [string]$Server, $Credential, [scriptblock]$Change) {
    $s = Connect-AD $Server $Credential
    $r = Find-ADRecord $s $Identity 'user', 'computer'
    & $Change $r
    Save-ADState $s
}

function Set-ADUser {
    [CmdletBinding()]
    param([Parameter(Mandatory, Position = 0, ValueFromPipeline)]$Identity, [bool]$ChangePasswordAtLogon, [string]$Server, [pscredential]$Credential)
    process {
        $set = $PSBoundParameters.ContainsKey('ChangePasswordAtLogon')
        Update-ADAccount $Identity $Server $Credential {
            param($r)
            if ($set) { Set-ADValue $r pwdLastSet $(if ($ChangePasswordAtLogon) { 0 } else { [datetime]::UtcNow.ToFileTimeUtc() }) }
        }
    }
}

function Enable-ADAccount {
    [CmdletBinding()]
    param([Parameter(Mandatory, Position = 0, ValueFromPipeline)]$Identity, [string]$Server, [pscredential]$Credential)
    process { Update-ADAccount $Identity $Server $Credential { param($r) Set-ADValue $r Enabled $true } }
}

function Disable-ADAccount {
    [CmdletBinding()]
    param([Parameter(Mandatory, Position = 0, ValueFromPipeline)]$Identity, [string]$Server, [pscredential]$Credential)
    process { Update-ADAccount $Identity $Server $Credential { param($r) Set-ADValue $r Enabled $false } }
}

function Unlock-ADAccount {
    [CmdletBinding()]
    param([Parameter(Mandatory, Position = 0, ValueFromPipeline)]$Identity, [string]$Server, [pscredential]$Credential)
    process { Update-ADAccount $Identity $Server $Credential { param($r) Set-ADValue $r LockedOut $false } }
}

function Set-ADAccountPassword {
    [CmdletBinding()]
    param([Parameter(Mandatory, Position = 0, ValueFromPipeline)]$Identity, [switch]$Reset, [securestring]$NewPassword,
        [string]$Server, [pscredential]$Credential)
    process { Update-ADAccount $Identity $Server $Credential { param($r) Set-ADPassword $r $NewPassword } }
}

function Search-ADAccount {
    [CmdletBinding()]
    param([switch]$AccountDisabled, [switch]$AccountExpired, [switch]$LockedOut, [switch]$UsersOnly, [switch]$ComputersOnly,
        [string]$SearchBase, [string]$Server, [pscredential]$Credential)
    $s = Connect-AD $Server $Credential
    $class = if ($UsersOnly) { 'user' } elseif ($ComputersOnly) { 'computer' } else { 'user', 'computer' }
    Find-ADRecords $s $class '*' $SearchBase | Where-Object {
        (-not $AccountDisabled -or -not $_.Enabled) -and (-not $LockedOut -or $_.LockedOut) -and
        (-not $AccountExpired -or ($_.AccountExpirationDate -and [datetime]$_.AccountExpirationDate -lt [datetime]::Now))
    }
}

function Add-ADGroupMember {
    [CmdletBinding()]
    param([Parameter(Mandatory, Position = 0)]$Identity, [Parameter(Mandatory, Position = 1)][object[]]$Members, [string]$Server, [pscredential]$Credential)
    $s = Connect-AD $Server $Credential
    $g = Find-ADRecord $s $Identity 'group'
    foreach ($m in $Members) {
        $dn = (Find-ADRecord $s $m 'user', 'computer', 'group').DistinguishedName
        if ($g.Member -contains $dn) { throw 'The specified account name is already a member of the group' }
        Set-ADValue $g Member (@($g.Member | Where-Object { $_ }) + $dn)
    }
    Save-ADState $s
}

function Remove-ADGroupMember {
    [CmdletBinding(SupportsShouldProcess, ConfirmImpact = 'High')]
    param([Parameter(Mandatory, Position = 0)]$Identity, [Parameter(Mandatory, Position = 1)][object[]]$Members, [string]$Server, [pscredential]$Credential)
    $s = Connect-AD $Server $Credential
    $g = Find-ADRecord $s $Identity 'group'
    foreach ($m in $Members) {
        $dn = (Find-ADRecord $s $m 'user', 'computer', 'group').DistinguishedName
        if ($g.Member -notcontains $dn) { throw 'The specified account name is not a member of the group' }
        if ($PSCmdlet.ShouldProcess($g.DistinguishedName, "Remove $dn")) { Set-ADValue $g Member @($g.Member | Where-Object { $_ -ne $dn }) }
    }
    Save-ADState $s
}

function Get-ADGroupMember {
    [CmdletBinding()]
    param([Parameter(Mandatory, Position = 0, ValueFromPipeline)]$Identity, [switch]$Recursive, [string]$Server, [pscredential]$Credential)
    process {
        $s = Connect-AD $Server $Credential
        $groups = @(Find-ADRecord $s $Identity 'group'); $seen = @{}
        for ($i = 0; $i -lt $groups.Count; $i++) {
            foreach ($dn in $groups[$i].Member) {
                $m = Find-ADRecord $s $dn
                if ($Recursive -and $m.ObjectClass -eq 'group') { if (-not $seen[$dn]) { $seen[$dn] = 1; $groups += $m } ; continue }
                ConvertTo-ADOutput $s $m | Select-Object Name, SamAccountName, DistinguishedName, ObjectClass, ObjectGUID, SID
            }
        }
    }
}

# The groups the account is a direct member of.
function Get-ADPrincipalGroupMembership {
    [CmdletBinding()]
    param([Parameter(Mandatory, Position = 0, ValueFromPipeline)]$Identity, [string]$Server, [pscredential]$Credential)
    process {
        $s = Connect-AD $Server $Credential
        $dn = (Find-ADRecord $s $Identity 'user', 'computer', 'group').DistinguishedName
        $s.Objects | Where-Object { $_.ObjectClass -eq 'group' -and $_.Member -contains $dn } | ForEach-Object { ConvertTo-ADOutput $s $_ }
    }
}

# The security groups the account belongs to, directly or through other groups.
function Get-ADAccountAuthorizationGroup {
    [CmdletBinding()]
    param([Parameter(Mandatory, Position = 0, ValueFromPipeline)]$Identity, [string]$Server, [pscredential]$Credential)
    process {
        $s = Connect-AD $Server $Credential
        $todo = @((Find-ADRecord $s $Identity 'user', 'computer').DistinguishedName); $found = [ordered]@{}
        for ($i = 0; $i -lt $todo.Count; $i++) {
            foreach ($g in $s.Objects | Where-Object { $_.ObjectClass -eq 'group' -and -not $_.isDeleted -and $_.Member -contains $todo[$i] }) {
                if (-not $found[$g.DistinguishedName]) { $found[$g.DistinguishedName] = $g; $todo += $g.DistinguishedName }
            }
        }
        $found.Values | Where-Object { $_.GroupCategory -ne 'Distribution' } | ForEach-Object { ConvertTo-ADOutput $s $_ }
    }
}
