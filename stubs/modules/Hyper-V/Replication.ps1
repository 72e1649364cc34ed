# Stand-in for the Hyper-V Replica server cmdlets: Get- and Set-VMReplicationServer (a host's
# replica server settings) and New-, Get-, Set- and Remove-VMReplicationAuthorizationEntry (the
# primary servers it accepts replication from), kept in hosts/<Host>/host.json (State.ps1) as
#   ReplicationServer: { ReplicationEnabled, AllowedAuthenticationType, ReplicationAllowedFromAnyServer,
#                        KerberosAuthenticationPort, CertificateAuthenticationPort, DefaultStorageLocation,
#                        MonitoringInterval, MonitoringStartTime (hh:mm:ss) }
#   ReplicationAuthorizationEntries: [ { AllowedPrimaryServer, ReplicaStorageLocation, TrustGroup } ]
# A storage location must be a folder of this machine.

# The host's settings with its replica server settings (defaults as on a new Hyper-V host).
function Get-HVReplicaHost([string]$ComputerName) {
    $h = Get-HVHost $ComputerName
    Merge-HVDefaults $h ([ordered]@{
        ReplicationServer = [ordered]@{ ReplicationEnabled = $false; AllowedAuthenticationType = 'Kerberos'; ReplicationAllowedFromAnyServer = $false
            KerberosAuthenticationPort = 80; CertificateAuthenticationPort = 443; DefaultStorageLocation = ''
            MonitoringInterval = '12:00:00'; MonitoringStartTime = '15:00:00' }
        ReplicationAuthorizationEntries = @()
    }) | Out-Null
    $h
}

function Assert-HVFolder([string]$Path) {
    if (-not (Test-Path -LiteralPath $Path -PathType Container)) { throw "The system cannot find the path specified: '$Path'." }
}

function ConvertTo-HVAuthorizationEntryObject($Entry, [string]$ComputerName) {
    New-HVObject 'VMReplicationAuthorizationEntry' ([ordered]@{ AllowedPrimaryServer = $Entry.AllowedPrimaryServer
        ReplicaStorageLocation = $Entry.ReplicaStorageLocation; TrustGroup = $Entry.TrustGroup; ComputerName = $ComputerName
    }) 'AllowedPrimaryServer', 'ReplicaStorageLocation', 'TrustGroup'
}

# The server's operational status: stopped when replication is off, degraded while a storage
# location it uses is missing.
function Get-VMReplicationServer {
    [CmdletBinding()]
    param([string]$ComputerName)
    $h = Get-HVReplicaHost $ComputerName
    $s = $h.ReplicationServer
    $missing = @(@($s.DefaultStorageLocation) + @($h.ReplicationAuthorizationEntries.ReplicaStorageLocation) |
        Where-Object { $_ -and -not (Test-Path -LiteralPath $_ -PathType Container) } | Select-Object -Unique)
    $status = if (-not $s.ReplicationEnabled) { 'Stopped' } elseif ($missing.Count) { 'Degraded' } else { 'Ok' }
    $descriptions = if (-not $s.ReplicationEnabled) { 'The server is not enabled as a Replica server.' }
        elseif ($missing.Count) { $missing | ForEach-Object { "The storage location '$_' cannot be found." } }
        else { 'The Replication Service is fully operational.' }
    New-HVObject 'VMReplicationServer' ([ordered]@{ ComputerName = $h.Name; ReplicationEnabled = $s.ReplicationEnabled
        AllowedAuthenticationType = $s.AllowedAuthenticationType; ReplicationAllowedFromAnyServer = $s.ReplicationAllowedFromAnyServer
        KerberosAuthenticationPort = $s.KerberosAuthenticationPort; CertificateAuthenticationPort = $s.CertificateAuthenticationPort
        DefaultStorageLocation = $s.DefaultStorageLocation; MonitoringInterval = [timespan]$s.MonitoringInterval
        MonitoringStartTime = [timespan]$s.MonitoringStartTime; OperationalStatus = @($status); StatusDescriptions = @($descriptions)
        AuthorizationEntries = @($h.ReplicationAuthorizationEntries | ForEach-Object { ConvertTo-HVAuthorizationEntryObject $_ $h.Name })
    }) 'ComputerName', 'ReplicationEnabled'
}

function Set-VMReplicationServer {
    [CmdletBinding()]
    param(
        [Parameter(Position = 0)][bool]$ReplicationEnabled,
        [Parameter(Position = 1)][ValidateSet('Kerberos', 'Certificate', 'CertificateAndKerberos')][string]$AllowedAuthenticationType,
        [bool]$ReplicationAllowedFromAnyServer, [string]$DefaultStorageLocation,
        [timespan]$MonitoringInterval, [timespan]$MonitoringStartTime, [string]$ComputerName
    )
    $h = Get-HVReplicaHost $ComputerName
    $s = $h.ReplicationServer
    if ($PSBoundParameters.ContainsKey('DefaultStorageLocation')) { Assert-HVFolder $DefaultStorageLocation }
    if ($PSBoundParameters.ContainsKey('MonitoringInterval') -and ($MonitoringInterval -lt [timespan]'01:00:00' -or $MonitoringInterval -gt [timespan]'7.00:00:00')) {
        throw "The monitoring interval must be between 1 hour and 7 days."
    }
    if ($PSBoundParameters.ContainsKey('MonitoringStartTime') -and ($MonitoringStartTime -lt [timespan]::Zero -or $MonitoringStartTime.TotalDays -ge 1)) {
        throw "The monitoring start time must be a time of day (hh:mm:ss)."
    }
    foreach ($key in 'ReplicationEnabled', 'AllowedAuthenticationType', 'ReplicationAllowedFromAnyServer', 'DefaultStorageLocation', 'MonitoringInterval', 'MonitoringStartTime') {
        if ($PSBoundParameters.ContainsKey($key)) { $s.$key = if ($PSBoundParameters[$key] -is [timespan]) { $PSBoundParameters[$key].ToString() } else { $PSBoundParameters[$key] } }
    }
    if ($s.ReplicationAllowedFromAnyServer -and -not $s.DefaultStorageLocation) {
        throw "A default storage location is needed to allow replication from any server."
    }
    Save-HVHost $h
}

function Get-HVAuthorizationEntries($HostRecord) { @($HostRecord.ReplicationAuthorizationEntries | Where-Object { $_ }) }

function Find-HVAuthorizationEntry($HostRecord, [string]$AllowedPrimaryServer) {
    $entry = Get-HVAuthorizationEntries $HostRecord | Where-Object { $_.AllowedPrimaryServer -eq $AllowedPrimaryServer }
    if (-not $entry) { throw "No replication authorization entry for the primary server '$AllowedPrimaryServer' exists on '$($HostRecord.Name)'." }
    $entry
}

function New-VMReplicationAuthorizationEntry {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$AllowedPrimaryServer, [Parameter(Mandatory = $true, Position = 1)][string]$ReplicaStorageLocation,
        [Parameter(Mandatory = $true, Position = 2)][string]$TrustGroup, [string]$ComputerName)
    $h = Get-HVReplicaHost $ComputerName
    Assert-HVFolder $ReplicaStorageLocation
    if (Get-HVAuthorizationEntries $h | Where-Object { $_.AllowedPrimaryServer -eq $AllowedPrimaryServer }) {
        throw "A replication authorization entry for the primary server '$AllowedPrimaryServer' already exists on '$($h.Name)'."
    }
    $entry = [PSCustomObject][ordered]@{ AllowedPrimaryServer = $AllowedPrimaryServer; ReplicaStorageLocation = $ReplicaStorageLocation; TrustGroup = $TrustGroup }
    $h.ReplicationAuthorizationEntries = @(Get-HVAuthorizationEntries $h) + $entry
    Save-HVHost $h
    ConvertTo-HVAuthorizationEntryObject $entry $h.Name
}

# The entries matching every value given (wildcards allowed).
function Get-VMReplicationAuthorizationEntry {
    [CmdletBinding()]
    param([Parameter(Position = 0)][string]$AllowedPrimaryServer = '*', [string]$ReplicaStorageLocation = '*', [string]$TrustGroup = '*', [string]$ComputerName)
    $h = Get-HVReplicaHost $ComputerName
    Get-HVAuthorizationEntries $h | Where-Object { $_.AllowedPrimaryServer -like $AllowedPrimaryServer -and
        $_.ReplicaStorageLocation -like $ReplicaStorageLocation -and $_.TrustGroup -like $TrustGroup } |
        ForEach-Object { ConvertTo-HVAuthorizationEntryObject $_ $h.Name }
}

function Set-VMReplicationAuthorizationEntry {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$AllowedPrimaryServer, [Parameter(Position = 1)][string]$ReplicaStorageLocation,
        [Parameter(Position = 2)][string]$TrustGroup, [string]$ComputerName)
    $h = Get-HVReplicaHost $ComputerName
    $entry = Find-HVAuthorizationEntry $h $AllowedPrimaryServer
    if ($ReplicaStorageLocation) { Assert-HVFolder $ReplicaStorageLocation; $entry.ReplicaStorageLocation = $ReplicaStorageLocation }
    if ($TrustGroup) { $entry.TrustGroup = $TrustGroup }
    Save-HVHost $h
}

# Removes the entry of the primary server, or every entry of the trust group.
function Remove-VMReplicationAuthorizationEntry {
    [CmdletBinding(SupportsShouldProcess = $true)]
    param([Parameter(Mandatory = $true, Position = 0, ParameterSetName = 'Server')][string]$AllowedPrimaryServer,
        [Parameter(Mandatory = $true, ParameterSetName = 'TrustGroup')][string]$TrustGroup, [string]$ComputerName)
    $h = Get-HVReplicaHost $ComputerName
    $entries = Get-HVAuthorizationEntries $h
    $gone = if ($TrustGroup) { @($entries | Where-Object { $_.TrustGroup -eq $TrustGroup }) } else { @(Find-HVAuthorizationEntry $h $AllowedPrimaryServer) }
    if (-not $gone.Count) { throw "No replication authorization entry of the trust group '$TrustGroup' exists on '$($h.Name)'." }
    if ($PSCmdlet.ShouldProcess($h.Name, 'Remove replication authorization entries')) {
        $h.ReplicationAuthorizationEntries = @($entries | Where-Object { $gone -notcontains $_ })
        Save-HVHost $h
    }
}
