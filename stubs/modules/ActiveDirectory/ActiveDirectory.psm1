# Stand-in for the ActiveDirectory cmdlets over one JSON file, <state>/activedirectory.json,
# where <state> is $env:PEE_STANDIN_STATE (default: pee-standin in the system temp folder):
#   Domain   { DNSRoot, NetBIOSName, DomainMode, DomainSID, ObjectGUID, PDCEmulator, RIDMaster,
#              InfrastructureMaster }                 one domain, the root of its forest
#   Forest   { ForestMode, SchemaMaster, DomainNamingMaster }
#   DomainControllers [ { Name, HostName, IPv4Address, Site, OperatingSystem, OperatingSystemVersion,
#                         IsGlobalCatalog, HighestCommittedUSN, ClockOffsetSeconds } ]
#   ReplicationLinks  [ { Server, Partner, Partition, LastReplicationAttempt, LastReplicationSuccess,
#                         LastReplicationResult, ConsecutiveReplicationFailures } ]  (Server pulls from Partner)
#   ReplicationQueue  [ { Server, Partner, Partition, OperationType, EnqueueTime } ]
#   Trusts            [ { Target, Direction, TrustType } ]
#   Objects [ { DistinguishedName, ObjectClass, Name, attributes... } ]  users, computers, groups
#            (Member: DNs), OUs, containers and sites; what the cmdlets create gets an ObjectGUID and
#            a SID, users a PasswordHash (SHA-256) and pwdLastSet (0: must change at next logon).
# Deleted objects stay with isDeleted in CN=Deleted Objects, as with the recycle bin on. Names
# and attributes match without regard to case, as in the directory.

$script:Unreachable = 'Unable to contact the server. This may be because this server does not exist, it is currently down, or it does not have the Active Directory Web Services running.'

function Get-ADStatePath {
    $root = $env:PEE_STANDIN_STATE
    if ([string]::IsNullOrEmpty($root)) { $root = Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }
    Join-Path $root 'activedirectory.json'
}

# The directory, after checking that Server names the domain or one of its controllers and that
# Credential is a user of the domain with that password.
function Connect-AD([string]$Server, [pscredential]$Credential) {
    $path = Get-ADStatePath
    if (-not (Test-Path -LiteralPath $path)) { throw $script:Unreachable }
    $s = Get-Content -LiteralPath $path -Raw | ConvertFrom-Json
    foreach ($list in 'DomainControllers', 'ReplicationLinks', 'ReplicationQueue', 'Trusts', 'Objects') {
        $s | Add-Member -NotePropertyName $list -NotePropertyValue @($s.$list | Where-Object { $null -ne $_ }) -Force
    }
    $s | Add-Member -NotePropertyName DN -NotePropertyValue ((($s.Domain.DNSRoot -split '\.') | ForEach-Object { "DC=$_" }) -join ',')
    if ($Server -and (@($s.Domain.DNSRoot, $s.Domain.NetBIOSName) + @($s.DomainControllers | ForEach-Object { $_.Name; $_.HostName; $_.IPv4Address })) -notcontains $Server) {
        throw $script:Unreachable
    }
    if ($Credential) {
        $sam = ($Credential.UserName -split '\\')[-1] -replace '@.*$', ''
        $user = $s.Objects | Where-Object { $_.ObjectClass -eq 'user' -and $_.SamAccountName -eq $sam -and -not $_.isDeleted } | Select-Object -First 1
        if (-not $user -or $user.Enabled -eq $false -or $user.PasswordHash -ne (Get-ADPasswordHash $Credential.GetNetworkCredential().Password)) {
            throw 'The server has rejected the client credentials.'
        }
    }
    $s
}

function Save-ADState($s) {
    $s | Select-Object -Property * -ExcludeProperty DN | ConvertTo-Json -Depth 10 | Set-Content -LiteralPath (Get-ADStatePath)
}

function Set-ADValue($Record, [string]$Name, $Value) {
    $Record | Add-Member -NotePropertyName $Name -NotePropertyValue $Value -Force
}

function Get-ADPasswordHash([string]$Password) {
    [Convert]::ToHexString([System.Security.Cryptography.SHA256]::HashData([System.Text.Encoding]::UTF8.GetBytes($Password)))
}

# The default domain policy: at least 7 characters, from at least 3 of upper case, lower case,
# digits and other characters.
function Set-ADPassword($Record, [securestring]$Password) {
    $plain = [System.Net.NetworkCredential]::new('', $Password).Password
    $kinds = @('[A-Z]', '[a-z]', '[0-9]', '[^A-Za-z0-9]' | Where-Object { $plain -cmatch $_ }).Count
    if ($plain.Length -lt 7 -or $kinds -lt 3) { throw 'The password does not meet the length, complexity, or history requirement of the domain.' }
    Set-ADValue $Record PasswordHash (Get-ADPasswordHash $plain)
    Set-ADValue $Record pwdLastSet ([datetime]::UtcNow.ToFileTimeUtc())
}

# What the cmdlets return for a stored object: its attributes and the ones the directory
# computes (CN, ObjectCategory, UserAccountControl, PasswordLastSet, MemberOf).
function ConvertTo-ADOutput($s, $Record) {
    $o = [ordered]@{}
    foreach ($p in $Record.PSObject.Properties) { if ($p.Name -ne 'PasswordHash') { $o[$p.Name] = $p.Value } }
    $class = $Record.ObjectClass
    $category = switch ($class) { 'user' { 'Person' } 'organizationalUnit' { 'Organizational-Unit' } default { [cultureinfo]::InvariantCulture.TextInfo.ToTitleCase($class) } }
    $o.ObjectCategory = "CN=$category,CN=Schema,CN=Configuration,$($s.DN)"
    if (-not $Record.isDeleted) { $o.CN = $Record.Name }
    if ('user', 'computer' -contains $class) {
        if ($null -eq $o.Enabled) { $o.Enabled = $true }
        if ($null -eq $o.LockedOut) { $o.LockedOut = $false }
        $o.UserAccountControl = $(if ($class -eq 'user') { 512 } else { 4096 }) + $(if ($o.Enabled) { 0 } else { 2 })
        $o.PasswordLastSet = $(if ($Record.pwdLastSet) { [datetime]::FromFileTimeUtc($Record.pwdLastSet) } else { $null })
    }
    if ('user', 'computer', 'group' -contains $class) {
        $o.MemberOf = @($s.Objects | Where-Object { $_.Member -contains $Record.DistinguishedName } | ForEach-Object { $_.DistinguishedName })
    }
    [PSCustomObject]$o
}

# One object by DistinguishedName, ObjectGUID, SID or SamAccountName (a computer's also without
# its $; a site's by its name), or an object a cmdlet returned.
function Find-ADRecord($s, $Identity, [string[]]$Class, [switch]$IncludeDeleted) {
    if ($Identity.DistinguishedName) { $Identity = $Identity.DistinguishedName }
    $id = [string]$Identity
    $found = $s.Objects | Where-Object {
        ($IncludeDeleted -or -not $_.isDeleted) -and (-not $Class -or $Class -contains $_.ObjectClass) -and
        ($_.DistinguishedName -eq $id -or $_.ObjectGUID -eq $id -or $_.SID -eq $id -or ($_.ObjectClass -eq 'site' -and $_.Name -eq $id) -or
         ($_.SamAccountName -and ($_.SamAccountName -eq $id -or $_.SamAccountName -eq "$id$")))
    } | Select-Object -First 1
    if (-not $found) { throw "Cannot find an object with identity: '$id' under: '$($s.DN)'." }
    $found
}

# Filters of the form  Attribute -op value [-and|-or ...]  or *, with -eq -ne -like -notlike
# -gt -ge -lt -le and values 'text', "text", $true, $false or numbers.
function Test-ADFilter($Object, [string]$Filter) {
    if ($Filter.Trim() -eq '*') { return $true }
    foreach ($alternative in ($Filter -split '\s+-or\s+')) {
        $all = $true
        foreach ($clause in ($alternative -split '\s+-and\s+')) {
            if ($clause -notmatch '^\s*\(?\s*([\w-]+)\s+-(eq|ne|like|notlike|gt|ge|lt|le)\s+(.+?)\s*\)?\s*$') { throw "Error parsing query: '$Filter'" }
            $name = $Matches[1]; $op = $Matches[2]; $value = $Matches[3]
            $actual = $Object.$name
            if ($value -match "^'(.*)'$" -or $value -match '^"(.*)"$') { $value = $Matches[1] }
            elseif ($value -eq '$true' -or $value -eq '$false') { $value = $value -eq '$true'; $actual = [bool]$actual }
            $ok = switch ($op) {
                'eq' { $actual -eq $value } 'ne' { $actual -ne $value } 'like' { $actual -like $value } 'notlike' { $actual -notlike $value }
                'gt' { $actual -gt $value } 'ge' { $actual -ge $value } 'lt' { $actual -lt $value } 'le' { $actual -le $value }
            }
            if (-not $ok) { $all = $false; break }
        }
        if ($all) { return $true }
    }
    $false
}

function Find-ADRecords($s, [string[]]$Class, [string]$Filter, [string]$SearchBase, [string]$SearchScope, [switch]$IncludeDeleted) {
    if ($SearchBase -and $SearchBase -ne $s.DN -and -not ($s.Objects | Where-Object { $_.DistinguishedName -eq $SearchBase })) { throw 'Directory object not found' }
    foreach ($r in $s.Objects) {
        if ((-not $IncludeDeleted -and $r.isDeleted) -or ($Class -and $Class -notcontains $r.ObjectClass)) { continue }
        $dn = $r.DistinguishedName
        if ($SearchBase) {
            $in = switch ($SearchScope) {
                'Base' { $dn -eq $SearchBase }
                'OneLevel' { $dn.Substring($dn.IndexOf(',') + 1) -eq $SearchBase }
                default { $dn -eq $SearchBase -or $dn.EndsWith(",$SearchBase", [StringComparison]::OrdinalIgnoreCase) }
            }
            if (-not $in) { continue }
        }
        $o = ConvertTo-ADOutput $s $r
        if (Test-ADFilter $o $(if ($Filter) { $Filter } else { '*' })) { $o }
    }
}

# The Get- cmdlets of users, computers, groups and objects: by Identity or by Filter.
function Get-ADObjectsOf([string[]]$Class, $Bound) {
    $s = Connect-AD $Bound.Server $Bound.Credential
    if ($Bound.ContainsKey('Identity')) { return ConvertTo-ADOutput $s (Find-ADRecord $s $Bound.Identity $Class -IncludeDeleted:([bool]$Bound.IncludeDeletedObjects)) }
    Find-ADRecords $s $Class $Bound.Filter $Bound.SearchBase $Bound.SearchScope -IncludeDeleted:([bool]$Bound.IncludeDeletedObjects)
}

# Creates an object named Name in the container Path, which must exist; a SamAccountName must be
# free in the domain.
function New-ADRecord($s, [string]$Class, [string]$Name, [string]$Path, [hashtable]$Attributes) {
    if ($Path -ne $s.DN -and $Path -ne "CN=Configuration,$($s.DN)" -and -not ($s.Objects | Where-Object { $_.DistinguishedName -eq $Path -and -not $_.isDeleted })) {
        throw 'Directory object not found'
    }
    $dn = $(if ($Class -eq 'organizationalUnit') { 'OU=' } else { 'CN=' }) + "$Name,$Path"
    if ($s.Objects | Where-Object { $_.DistinguishedName -eq $dn }) { throw 'An attempt was made to add an object to the directory with a name that is already in use' }
    if ($Attributes.SamAccountName -and ($s.Objects | Where-Object { $_.SamAccountName -eq $Attributes.SamAccountName -and -not $_.isDeleted })) {
        throw 'The specified account already exists'
    }
    $r = [ordered]@{ DistinguishedName = $dn; ObjectClass = $Class; Name = $Name; ObjectGUID = [guid]::NewGuid().ToString() }
    if ('user', 'computer', 'group' -contains $Class) {
        $rid = (@(1100) + @($s.Objects | Where-Object { $_.SID } | ForEach-Object { [int]($_.SID -split '-')[-1] }) | Measure-Object -Maximum).Maximum + 1
        $r.SID = "$($s.Domain.DomainSID)-$rid"
    }
    foreach ($k in $Attributes.Keys) { if ($null -ne $Attributes[$k] -and -not ($Attributes[$k] -is [string] -and $Attributes[$k] -eq '')) { $r[$k] = $Attributes[$k] } }
    $record = [PSCustomObject]$r
    $s.Objects = @($s.Objects) + $record
    $record
}

# Moves the object to CN=Deleted Objects, as the recycle bin does, and out of every group.
function Remove-ADRecord($s, $Record) {
    $dn = $Record.DistinguishedName
    foreach ($g in $s.Objects) { if ($g.Member -contains $dn) { $g.Member = @($g.Member | Where-Object { $_ -ne $dn }) } }
    Set-ADValue $Record 'msDS-LastKnownRDN' $Record.Name
    Set-ADValue $Record LastKnownParent $dn.Substring($dn.IndexOf(',') + 1)
    Set-ADValue $Record isDeleted $true
    Set-ADValue $Record whenChanged ([datetime]::UtcNow)
    Set-ADValue $Record DistinguishedName "CN=$($Record.Name)\0ADEL:$($Record.ObjectGUID),CN=Deleted Objects,$($s.DN)"
    Set-ADValue $Record Name "$($Record.Name)`nDEL:$($Record.ObjectGUID)"
    Save-ADState $s
}

. (Join-Path $PSScriptRoot 'Accounts.ps1')
. (Join-Path $PSScriptRoot 'Topology.ps1')
