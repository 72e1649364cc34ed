# Stand-in for the ActiveDirectory cmdlets of the domain, the forest, the domain controllers,
# sites, replication and trusts (see ActiveDirectory.psm1 for the state they keep). The domain
# controllers' clocks are this machine's clock moved by their ClockOffsetSeconds.

function Find-ADDC($s, [string]$Name) {
    $s.DomainControllers | Where-Object { $Name -and ($_.Name -eq $Name -or $_.HostName -eq $Name -or $_.IPv4Address -eq $Name) } | Select-Object -First 1
}

function Get-ADNtdsDN($s, [string]$HostName) {
    $dc = Find-ADDC $s $HostName
    if (-not $dc) { return $HostName }
    "CN=NTDS Settings,CN=$($dc.Name),CN=Servers,CN=$($dc.Site),CN=Sites,CN=Configuration,$($s.DN)"
}

function ConvertTo-ADDC($s, $dc) {
    $roles = @(
        foreach ($r in 'PDCEmulator', 'RIDMaster', 'InfrastructureMaster') { if ($s.Domain.$r -eq $dc.HostName) { $r } }
        foreach ($r in 'SchemaMaster', 'DomainNamingMaster') { if ($s.Forest.$r -eq $dc.HostName) { $r } })
    $cfg = "CN=Configuration,$($s.DN)"
    [PSCustomObject]@{
        Name = $dc.Name; HostName = $dc.HostName; IPv4Address = $dc.IPv4Address; Site = $dc.Site; Enabled = $true
        OperatingSystem = $dc.OperatingSystem; OperatingSystemVersion = $dc.OperatingSystemVersion; IsGlobalCatalog = [bool]$dc.IsGlobalCatalog
        Domain = $s.Domain.DNSRoot; Forest = $s.Domain.DNSRoot; OperationMasterRoles = $roles
        Partitions = @($s.DN, $cfg, "CN=Schema,$cfg", "DC=DomainDnsZones,$($s.DN)", "DC=ForestDnsZones,$($s.DN)")
        ComputerObjectDN = "CN=$($dc.Name),OU=Domain Controllers,$($s.DN)"; ServerObjectDN = "CN=$($dc.Name),CN=Servers,CN=$($dc.Site),CN=Sites,$cfg"
        NTDSSettingsObjectDN = Get-ADNtdsDN $s $dc.HostName
    }
}

# The domain controllers named by Target: servers, sites, or the domain (or forest) as a whole.
function Select-ADDCs($s, [string[]]$Target, [string]$Scope) {
    foreach ($t in $Target) {
        $dcs = switch ($Scope) {
            'Server' { Find-ADDC $s $t }
            'Site' { $s.DomainControllers | Where-Object { $_.Site -eq $t } }
            default { if (@($s.Domain.DNSRoot, $s.Domain.NetBIOSName, $s.DN) -contains $t) { $s.DomainControllers } }
        }
        if (-not $dcs) { throw "Cannot find an object with identity: '$t' under: '$($s.DN)'." }
        $dcs
    }
}

function Get-ADDomain {
    [CmdletBinding()]
    param([Parameter(Position = 0)][string]$Identity, [string]$Server, [pscredential]$Credential)
    $s = Connect-AD $Server $Credential
    $d = $s.Domain; $dn = $s.DN
    if ($Identity -and @($d.DNSRoot, $d.NetBIOSName, $dn, $d.ObjectGUID, $d.DomainSID) -notcontains $Identity) { throw "Cannot find an object with identity: '$Identity' under: '$dn'." }
    [PSCustomObject]@{
        Name = ($d.DNSRoot -split '\.')[0]; DNSRoot = $d.DNSRoot; NetBIOSName = $d.NetBIOSName; DistinguishedName = $dn; Forest = $d.DNSRoot
        DomainMode = $d.DomainMode; DomainSID = $d.DomainSID; ObjectGUID = $d.ObjectGUID
        PDCEmulator = $d.PDCEmulator; RIDMaster = $d.RIDMaster; InfrastructureMaster = $d.InfrastructureMaster
        UsersContainer = "CN=Users,$dn"; ComputersContainer = "CN=Computers,$dn"; DomainControllersContainer = "OU=Domain Controllers,$dn"
        DeletedObjectsContainer = "CN=Deleted Objects,$dn"; ReplicaDirectoryServers = @($s.DomainControllers | ForEach-Object { $_.HostName })
    }
}

function Get-ADForest {
    [CmdletBinding()]
    param([Parameter(Position = 0)][string]$Identity, [string]$Server, [pscredential]$Credential)
    $s = Connect-AD $Server $Credential
    if ($Identity -and @($s.Domain.DNSRoot, $s.Domain.NetBIOSName) -notcontains $Identity) { throw $script:Unreachable }
    [PSCustomObject]@{
        Name = $s.Domain.DNSRoot; RootDomain = $s.Domain.DNSRoot; ForestMode = $s.Forest.ForestMode; Domains = @($s.Domain.DNSRoot)
        SchemaMaster = $s.Forest.SchemaMaster; DomainNamingMaster = $s.Forest.DomainNamingMaster
        Sites = @($s.Objects | Where-Object { $_.ObjectClass -eq 'site' -and -not $_.isDeleted } | ForEach-Object { $_.Name })
        GlobalCatalogs = @($s.DomainControllers | Where-Object { $_.IsGlobalCatalog } | ForEach-Object { $_.HostName })
        PartitionsContainer = "CN=Partitions,CN=Configuration,$($s.DN)"
    }
}

function Get-ADRootDSE {
    [CmdletBinding()]
    param([string]$Server, [pscredential]$Credential)
    $s = Connect-AD $Server $Credential
    $dc = Find-ADDC $s $Server
    if (-not $dc) { $dc = $s.DomainControllers | Select-Object -First 1 }
    if (-not $dc) { throw $script:Unreachable }
    $cfg = "CN=Configuration,$($s.DN)"
    [PSCustomObject]@{
        defaultNamingContext = $s.DN; rootDomainNamingContext = $s.DN; configurationNamingContext = $cfg; schemaNamingContext = "CN=Schema,$cfg"
        namingContexts = @($s.DN, $cfg, "CN=Schema,$cfg"); dnsHostName = $dc.HostName; serverName = (ConvertTo-ADDC $s $dc).ServerObjectDN
        highestCommittedUSN = [long]$dc.HighestCommittedUSN; currentTime = [datetime]::UtcNow.AddSeconds([double]$dc.ClockOffsetSeconds)
        isGlobalCatalogReady = [bool]$dc.IsGlobalCatalog
    }
}

function Get-ADDomainController {
    [CmdletBinding(DefaultParameterSetName = 'Identity')]
    param([Parameter(ParameterSetName = 'Identity', Position = 0)][string]$Identity,
        [Parameter(ParameterSetName = 'Filter', Mandatory)][string]$Filter,
        [Parameter(ParameterSetName = 'Discover', Mandatory)][switch]$Discover, [Parameter(ParameterSetName = 'Discover')][string]$DomainName,
        [Parameter(ParameterSetName = 'Discover')][string]$SiteName, [Parameter(ParameterSetName = 'Discover')][string[]]$Service,
        [string]$Server, [pscredential]$Credential)
    $s = Connect-AD $Server $Credential
    $all = @($s.DomainControllers | ForEach-Object { ConvertTo-ADDC $s $_ })
    switch ($PSCmdlet.ParameterSetName) {
        'Filter' { $all | Where-Object { Test-ADFilter $_ $Filter } }
        'Discover' {
            if ($DomainName -and @($s.Domain.DNSRoot, $s.Domain.NetBIOSName) -notcontains $DomainName) { throw $script:Unreachable }
            $dc = $all | Where-Object { (-not $SiteName -or $_.Site -eq $SiteName) -and ($Service -notcontains 'GlobalCatalog' -or $_.IsGlobalCatalog) } | Select-Object -First 1
            if (-not $dc) { throw $script:Unreachable }
            $dc
        }
        default {
            # Without Identity: the domain controller the cmdlet talks to (Server, or the first one).
            $name = if ($Identity) { $Identity } else { $Server }
            $dc = $all | Where-Object { $name -and ($_.Name -eq $name -or $_.HostName -eq $name -or $_.IPv4Address -eq $name) } | Select-Object -First 1
            if ($Identity -and -not $dc) { throw "Cannot find an object with identity: '$Identity' under: '$($s.DN)'." }
            if (-not $dc) { $dc = $all | Select-Object -First 1 }
            $dc
        }
    }
}

function Get-ADTrust {
    [CmdletBinding()]
    param([Parameter(Mandatory)][string]$Filter, [string]$Server, [pscredential]$Credential)
    $s = Connect-AD $Server $Credential
    foreach ($t in $s.Trusts) {
        $o = [PSCustomObject]@{ Name = $t.Target; Source = $s.DN; Target = $t.Target; Direction = $t.Direction; TrustType = $t.TrustType
            DistinguishedName = "CN=$($t.Target),CN=System,$($s.DN)" }
        if (Test-ADFilter $o $Filter) { $o }
    }
}

function Get-ADReplicationSite {
    [CmdletBinding(DefaultParameterSetName = 'Identity')]
    param([Parameter(ParameterSetName = 'Identity', Mandatory, Position = 0)]$Identity, [Parameter(ParameterSetName = 'Filter', Mandatory)][string]$Filter,
        [string]$Server, [pscredential]$Credential)
    $s = Connect-AD $Server $Credential
    if ($PSCmdlet.ParameterSetName -eq 'Identity') { return ConvertTo-ADOutput $s (Find-ADRecord $s $Identity 'site') }
    Find-ADRecords $s 'site' $Filter
}

# The connection objects: one for each domain controller and partner it replicates in from.
function Get-ADReplicationConnection {
    [CmdletBinding()]
    param([string]$Filter = '*', [string]$Server, [pscredential]$Credential)
    $s = Connect-AD $Server $Credential
    foreach ($pair in ($s.ReplicationLinks | Group-Object -Property Server, Partner)) {
        $l = $pair.Group[0]
        $name = [guid]::new([System.Security.Cryptography.MD5]::HashData([System.Text.Encoding]::UTF8.GetBytes("$($l.Server)|$($l.Partner)"))).ToString()
        $to = Get-ADNtdsDN $s $l.Server
        $o = [PSCustomObject]@{ Name = $name; DistinguishedName = "CN=$name,$to"; ReplicateFromDirectoryServer = (Get-ADNtdsDN $s $l.Partner)
            ReplicateToDirectoryServer = $to; AutoGenerated = $true; Enabled = $true }
        if (Test-ADFilter $o $Filter) { $o }
    }
}

function Get-ADReplicationPartnerMetadata {
    [CmdletBinding()]
    param([Parameter(Mandatory, Position = 0)][string[]]$Target, [ValidateSet('Server', 'Site', 'Domain', 'Forest')][string]$Scope = 'Server',
        [string[]]$Partition, [string]$PartnerType, [string]$Server, [pscredential]$Credential)
    $s = Connect-AD $Server $Credential
    $hosts = @(Select-ADDCs $s $Target $Scope | ForEach-Object { $_.HostName })
    $parts = if ($Partition) { $Partition } else { @($s.DN) }
    foreach ($l in $s.ReplicationLinks) {
        if ($hosts -notcontains $l.Server -or ($parts -notcontains '*' -and $parts -notcontains $l.Partition)) { continue }
        [PSCustomObject]@{ Server = $l.Server; Partner = (Get-ADNtdsDN $s $l.Partner); PartnerType = 'Inbound'; Partition = $l.Partition
            LastReplicationAttempt = $l.LastReplicationAttempt; LastReplicationSuccess = $l.LastReplicationSuccess
            LastReplicationResult = [int]$l.LastReplicationResult; ConsecutiveReplicationFailures = [int]$l.ConsecutiveReplicationFailures }
    }
}

function Get-ADReplicationQueueOperation {
    [CmdletBinding()]
    param([Parameter(Mandatory, Position = 0)][string]$Server, [Parameter(Position = 1)][string[]]$Partition, [pscredential]$Credential)
    $s = Connect-AD $Server $Credential
    $dc = Find-ADDC $s $Server
    if (-not $dc) { $dc = $s.DomainControllers | Select-Object -First 1 }
    foreach ($q in $s.ReplicationQueue) {
        if ($q.Server -ne $dc.HostName -or ($Partition -and $Partition -notcontains $q.Partition)) { continue }
        [PSCustomObject]@{ Server = $q.Server; Partner = (Get-ADNtdsDN $s $q.Partner); Partition = $q.Partition; OperationType = $q.OperationType; EnqueueTime = $q.EnqueueTime }
    }
}

# Replicates Object's naming context from Source to Destination: their link now shows a success
# and the destination's queue no longer holds it.
function Sync-ADObject {
    [CmdletBinding()]
    param([Parameter(Mandatory, Position = 0)]$Object, [string]$Source, [Parameter(Mandatory, Position = 1)][string]$Destination, [pscredential]$Credential)
    $s = Connect-AD $null $Credential
    $src = if ($Source) { Find-ADDC $s $Source } else { $s.DomainControllers | Select-Object -First 1 }
    $dst = Find-ADDC $s $Destination
    if (-not $src -or -not $dst) { throw $script:Unreachable }
    $dn = if ($Object.DistinguishedName) { $Object.DistinguishedName } else { [string]$Object }
    $cfg = "CN=Configuration,$($s.DN)"
    $nc = @("CN=Schema,$cfg", $cfg, $s.DN) | Where-Object { $dn -eq $_ -or $dn.EndsWith(",$_", [StringComparison]::OrdinalIgnoreCase) } | Select-Object -First 1
    if (-not $nc -or ($dn -ne $nc -and -not ($s.Objects | Where-Object { $_.DistinguishedName -eq $dn }))) { throw "Cannot find an object with identity: '$dn' under: '$($s.DN)'." }
    $link = $s.ReplicationLinks | Where-Object { $_.Server -eq $dst.HostName -and $_.Partner -eq $src.HostName -and $_.Partition -eq $nc } | Select-Object -First 1
    if (-not $link) { $link = [PSCustomObject]@{ Server = $dst.HostName; Partner = $src.HostName; Partition = $nc }; $s.ReplicationLinks = @($s.ReplicationLinks) + $link }
    $now = [datetime]::UtcNow
    foreach ($k in ([ordered]@{ LastReplicationAttempt = $now; LastReplicationSuccess = $now; LastReplicationResult = 0; ConsecutiveReplicationFailures = 0 }).GetEnumerator()) {
        Set-ADValue $link $k.Key $k.Value
    }
    $s.ReplicationQueue = @($s.ReplicationQueue | Where-Object { -not ($_.Server -eq $dst.HostName -and $_.Partner -eq $src.HostName -and $_.Partition -eq $nc) })
    Save-ADState $s
}
