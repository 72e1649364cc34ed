# Stand-in for the Hyper-V Replica cmdlets of virtual machines: Enable-, Get-, Remove-, Suspend-,
# Resume- and Stop-VMReplication, Start- and Stop-VMInitialReplication, Measure-VMReplication,
# Reset-VMReplicationStatistics, and failover (Start-, Stop- and Complete-VMFailover). A VM's
# replication is the Replication field of its record (State.ps1):
#   { Mode (Primary|Replica), State, PrimaryServerName, ReplicaServerName, ReplicaServerPort,
#     AuthenticationType, FrequencySec, CompressionEnabled, BypassProxyServer,
#     EnableWriteOrderPreservationAcrossDisks, ReplicateHostKvpItems, AutoResynchronizeEnabled,
#     LastReplicationTime, SuspendedTime,
#     Statistics: { MonitoringStartTime, SuccessfulReplicationCount, MissedReplicationCount,
#                   ReplicationErrors, ReplicatedSize, MaximumReplicationSize } }
# Enabling replication makes the replica VM on the replica host (a host of the stand-in), in the
# storage location the replica server gives the primary. A replication cycle copies the VM's disk
# files written since the last cycle (all of them for the initial replication and a
# resynchronization) to the replica's folder, and counts them in the statistics; the cycles that
# fall in a suspension are counted as missed. A cycle runs when a cmdlet sends data (initial
# replication, resume, resynchronization, planned failover), not on a timer.

function Complete-HVReplication($Replication) {
    Merge-HVDefaults $Replication ([ordered]@{ Mode = 'Primary'; State = 'ReadyForInitialReplication'; PrimaryServerName = ''; ReplicaServerName = ''
        ReplicaServerPort = 80; AuthenticationType = 'Kerberos'; FrequencySec = 300; CompressionEnabled = $true; BypassProxyServer = $false
        EnableWriteOrderPreservationAcrossDisks = $true; ReplicateHostKvpItems = $true; AutoResynchronizeEnabled = $false
        LastReplicationTime = $null; SuspendedTime = $null
        Statistics = [ordered]@{ MonitoringStartTime = Get-Date; SuccessfulReplicationCount = 0; MissedReplicationCount = 0; ReplicationErrors = 0
            ReplicatedSize = 0; MaximumReplicationSize = 0 }
    }) | Out-Null
    $Replication
}

function New-HVReplication([string]$Mode, [string]$State, $Settings) {
    $replication = [ordered]@{ Mode = $Mode; State = $State }
    foreach ($key in $Settings.Keys) { $replication[$key] = $Settings[$key] }
    Complete-HVReplication ([PSCustomObject]$replication)
}

# The VMs named VMName that have replication; a plain name of a VM without it is an error.
function Find-HVReplicatedVM([string[]]$VMName, [string]$ComputerName) {
    foreach ($vm in Find-HVVM $VMName $ComputerName) {
        if ($vm.Replication) { Complete-HVReplication $vm.Replication | Out-Null; $vm; continue }
        if (-not ($VMName | Where-Object { [WildcardPattern]::ContainsWildcardCharacters($_) })) {
            throw "Replication is not enabled for the virtual machine '$($vm.Name)'."
        }
    }
}

function Assert-HVReplicationState($VM, [string[]]$State, [string]$Action) {
    if ($State -notcontains $VM.Replication.State) {
        throw "Could not $Action for '$($VM.Name)'. The operation cannot be performed while the replication is in its current state ($($VM.Replication.State))."
    }
}

function Get-HVReplicationHealth($Replication) {
    switch ($Replication.State) {
        { $_ -in 'Replicating', 'FailedOver' } { if ($Replication.Statistics.MissedReplicationCount -gt 0) { 'Warning' } else { 'Normal' } }
        'WaitingForStartResynchronize' { 'Critical' }
        default { 'Warning' }
    }
}

# The VM's disk files written since its last replication (all of them when it never replicated).
function Get-HVChangedDisks($VM, [bool]$All) {
    $since = if ($All -or -not $VM.Replication.LastReplicationTime) { [datetime]::MinValue } else { ([datetime]$VM.Replication.LastReplicationTime).ToUniversalTime() }
    foreach ($disk in $VM.HardDrives) {
        $file = Get-Item -LiteralPath $disk.Path -ErrorAction SilentlyContinue
        if ($file -and $file.LastWriteTimeUtc -gt $since) { $file }
    }
}

# One replication cycle of the primary VM to its replica (see the top of this file).
function Sync-HVReplica($VM, [bool]$All) {
    $r = $VM.Replication
    $replica = Get-HVVMs $r.ReplicaServerName | Where-Object { $_.Id -eq $VM.Id -and $_.Replication } | Select-Object -First 1
    if (-not $replica) { throw "The Replica server '$($r.ReplicaServerName)' holds no replica of the virtual machine '$($VM.Name)'." }
    foreach ($disk in $VM.HardDrives) {
        if (-not (Test-Path -LiteralPath $disk.Path)) { throw "The system cannot find the file specified: '$($disk.Path)'." }
    }
    if (-not (Test-Path -LiteralPath $replica.Path)) { New-Item -ItemType Directory -Path $replica.Path -Force | Out-Null }
    $size = 0
    foreach ($file in Get-HVChangedDisks $VM $All) {
        Copy-Item -LiteralPath $file.FullName -Destination (Join-Path $replica.Path $file.Name) -Force
        $size += $file.Length
    }
    $replica.HardDrives = @($VM.HardDrives | ForEach-Object { [PSCustomObject]@{ ControllerType = $_.ControllerType; ControllerNumber = $_.ControllerNumber
        ControllerLocation = $_.ControllerLocation; Path = Join-Path $replica.Path (Split-Path $_.Path -Leaf) } })
    $now = Get-Date
    foreach ($x in $r, (Complete-HVReplication $replica.Replication)) { $x.State = 'Replicating'; $x.LastReplicationTime = $now }
    $r.Statistics.SuccessfulReplicationCount++
    $r.Statistics.ReplicatedSize += $size
    $r.Statistics.MaximumReplicationSize = [Math]::Max([long]$r.Statistics.MaximumReplicationSize, $size)
    Save-HVVM $replica
}

function Enable-VMReplication {
    [CmdletBinding()]
    param(
        [Parameter(Mandatory = $true, Position = 0)][string[]]$VMName, [Parameter(Mandatory = $true, Position = 1)][string]$ReplicaServerName,
        [Parameter(Mandatory = $true, Position = 2)][ValidateRange(1, 65535)][int]$ReplicaServerPort,
        [Parameter(Mandatory = $true, Position = 3)][ValidateSet('Kerberos', 'Certificate')][string]$AuthenticationType,
        [bool]$CompressionEnabled = $true, [bool]$BypassProxyServer, [bool]$EnableWriteOrderPreservationAcrossDisks = $true,
        [bool]$ReplicateHostKvpItems = $true, [bool]$AutoResynchronizeEnabled, [string]$ComputerName
    )
    $primary = Get-HVHost $ComputerName
    $replicaHost = Get-HVReplicaHost $ReplicaServerName
    if ($replicaHost.Name -eq $primary.Name) { throw "The virtual machine cannot be replicated to the server it is on ('$($primary.Name)')." }
    $server = $replicaHost.ReplicationServer
    if (-not $server.ReplicationEnabled) { throw "The server '$ReplicaServerName' is not enabled as a Replica server." }
    if ($server.AllowedAuthenticationType -notlike "*$AuthenticationType*") { throw "The Replica server '$ReplicaServerName' does not accept $AuthenticationType authentication." }
    $port = if ($AuthenticationType -eq 'Kerberos') { $server.KerberosAuthenticationPort } else { $server.CertificateAuthenticationPort }
    if ($ReplicaServerPort -ne $port) { throw "The Replica server '$ReplicaServerName' does not listen on port $ReplicaServerPort for $AuthenticationType authentication." }
    $names = $primary.Name, $primary.FullyQualifiedDomainName
    $entry = Get-HVAuthorizationEntries $replicaHost | Where-Object { $e = $_; $names | Where-Object { $_ -like $e.AllowedPrimaryServer } } | Select-Object -First 1
    $storage = if ($entry) { $entry.ReplicaStorageLocation } elseif ($server.ReplicationAllowedFromAnyServer) { $server.DefaultStorageLocation }
        else { throw "The Replica server '$ReplicaServerName' does not authorize replication from the primary server '$($primary.FullyQualifiedDomainName)'." }
    $settings = [ordered]@{ PrimaryServerName = $primary.FullyQualifiedDomainName; ReplicaServerName = $replicaHost.Name; ReplicaServerPort = $ReplicaServerPort
        AuthenticationType = $AuthenticationType; CompressionEnabled = $CompressionEnabled; BypassProxyServer = $BypassProxyServer
        EnableWriteOrderPreservationAcrossDisks = $EnableWriteOrderPreservationAcrossDisks; ReplicateHostKvpItems = $ReplicateHostKvpItems
        AutoResynchronizeEnabled = $AutoResynchronizeEnabled }
    foreach ($vm in Find-HVVM $VMName $primary.Name) {
        if ($vm.Replication) { throw "Replication is already enabled for the virtual machine '$($vm.Name)'." }
        if (Get-HVVMs $replicaHost.Name | Where-Object { $_.Id -eq $vm.Id }) {
            throw "The Replica server '$ReplicaServerName' already holds a virtual machine with the identifier '$($vm.Id)'."
        }
        $replica = Copy-HVObject ($vm | Select-Object -Property * -ExcludeProperty StateFile, ComputerName)
        $path = Join-Path $storage $vm.Name
        foreach ($key in 'Path', 'ConfigurationLocation', 'SnapshotFileLocation', 'SmartPagingFilePath') { $replica.$key = $path }
        $replica.State = 'Off'; $replica.Snapshots = @(); $replica.ParentSnapshotId = $null; $replica.HardDrives = @(); $replica.ConnectAccess = @()
        $replica | Add-Member -NotePropertyName Replication -NotePropertyValue (New-HVReplication 'Replica' 'WaitingForInitialReplication' $settings)
        Save-HVVM $replica $replicaHost.Name
        $vm | Add-Member -NotePropertyName Replication -NotePropertyValue (New-HVReplication 'Primary' 'ReadyForInitialReplication' $settings)
        Save-HVVM $vm
    }
}

function ConvertTo-HVReplicationObject($VM) {
    $r = $VM.Replication
    New-HVObject 'VMReplication' ([ordered]@{ VMName = $VM.Name; VMId = $VM.Id; ComputerName = $VM.ComputerName
        State = $r.State; ReplicationState = $r.State; Health = Get-HVReplicationHealth $r; ReplicationHealth = Get-HVReplicationHealth $r
        Mode = $r.Mode; ReplicationMode = $r.Mode; PrimaryServerName = $r.PrimaryServerName; ReplicaServerName = $r.ReplicaServerName
        ReplicaServerPort = $r.ReplicaServerPort; AuthenticationType = $r.AuthenticationType; FrequencySec = $r.FrequencySec
        CompressionEnabled = $r.CompressionEnabled; BypassProxyServer = $r.BypassProxyServer
        EnableWriteOrderPreservationAcrossDisks = $r.EnableWriteOrderPreservationAcrossDisks; ReplicateHostKvpItems = $r.ReplicateHostKvpItems
        AutoResynchronizeEnabled = $r.AutoResynchronizeEnabled; LastReplicationTime = $r.LastReplicationTime
    }) 'VMName', 'State', 'Mode'
}

function Get-VMReplication {
    [CmdletBinding()]
    param([Parameter(Position = 0)][string[]]$VMName = '*', [string]$ComputerName)
    foreach ($vm in Find-HVReplicatedVM $VMName $ComputerName) { ConvertTo-HVReplicationObject $vm }
}

# The replica side keeps its replica VM, as on Hyper-V.
function Remove-VMReplication {
    [CmdletBinding(SupportsShouldProcess = $true)]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$VMName, [string]$ComputerName)
    foreach ($vm in Find-HVReplicatedVM $VMName $ComputerName) {
        if (-not $PSCmdlet.ShouldProcess($vm.Name, 'Remove replication')) { continue }
        $vm.PSObject.Properties.Remove('Replication')
        Save-HVVM $vm
    }
}

function Start-VMInitialReplication {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$VMName, [string]$ComputerName)
    foreach ($vm in Find-HVReplicatedVM $VMName $ComputerName) {
        Assert-HVReplicationState $vm 'ReadyForInitialReplication' 'start the initial replication'
        Sync-HVReplica $vm $true
        Save-HVVM $vm
    }
}

function Stop-VMInitialReplication {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$VMName, [string]$ComputerName)
    foreach ($vm in Find-HVReplicatedVM $VMName $ComputerName) {
        Assert-HVReplicationState $vm 'InitialReplicationInProgress' 'stop the initial replication'
        $vm.Replication.State = 'ReadyForInitialReplication'
        Save-HVVM $vm
    }
}

function Suspend-VMReplication {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$VMName, [string]$ComputerName)
    foreach ($vm in Find-HVReplicatedVM $VMName $ComputerName) {
        Assert-HVReplicationState $vm 'Replicating', 'Resynchronizing' 'suspend the replication'
        $vm.Replication.State = 'Suspended'
        $vm.Replication.SuspendedTime = Get-Date
        Save-HVVM $vm
    }
}

# Resuming sends the changes of the suspension; Resynchronize sends every disk again, after a stop.
function Resume-VMReplication {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$VMName, [switch]$Resynchronize, [string]$ComputerName)
    foreach ($vm in Find-HVReplicatedVM $VMName $ComputerName) {
        $r = $vm.Replication
        if ($Resynchronize) { Assert-HVReplicationState $vm 'WaitingForStartResynchronize', 'Suspended' 'resynchronize the replication' }
        else { Assert-HVReplicationState $vm 'Suspended' 'resume the replication' }
        if ($r.SuspendedTime) {
            $r.Statistics.MissedReplicationCount += [long][Math]::Floor(((Get-Date) - [datetime]$r.SuspendedTime).TotalSeconds / $r.FrequencySec)
            $r.SuspendedTime = $null
        }
        Sync-HVReplica $vm $Resynchronize.IsPresent
        Save-HVVM $vm
    }
}

# Stops the replication: the replica then needs a resynchronization (a new initial replication
# when the initial one had not finished).
function Stop-VMReplication {
    [CmdletBinding(SupportsShouldProcess = $true)]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$VMName, [string]$ComputerName)
    foreach ($vm in Find-HVReplicatedVM $VMName $ComputerName) {
        Assert-HVReplicationState $vm 'Replicating', 'Suspended', 'Resynchronizing', 'InitialReplicationInProgress' 'stop the replication'
        if (-not $PSCmdlet.ShouldProcess($vm.Name, 'Stop replication')) { continue }
        $vm.Replication.State = if ($vm.Replication.State -eq 'InitialReplicationInProgress') { 'ReadyForInitialReplication' } else { 'WaitingForStartResynchronize' }
        $vm.Replication.SuspendedTime = $null
        Save-HVVM $vm
    }
}

function Measure-VMReplication {
    [CmdletBinding()]
    param([Parameter(Position = 0)][string[]]$VMName = '*', [string]$ComputerName)
    foreach ($vm in Find-HVReplicatedVM $VMName $ComputerName) {
        $r = $vm.Replication
        $s = $r.Statistics
        $pending = if ($r.Mode -eq 'Primary') { [long](Get-HVChangedDisks $vm $false | Measure-Object -Property Length -Sum).Sum } else { [long]0 }
        New-HVObject 'VMReplicationStatistics' ([ordered]@{ VMName = $vm.Name; VMId = $vm.Id; ComputerName = $vm.ComputerName
            ReplicationState = $r.State; ReplicationHealth = Get-HVReplicationHealth $r; ReplicationMode = $r.Mode
            PrimaryServerName = $r.PrimaryServerName; ReplicaServerName = $r.ReplicaServerName
            LastReplicationTime = if ($r.LastReplicationTime) { [datetime]$r.LastReplicationTime } else { $null }
            PendingReplicationSize = $pending; SuccessfulReplicationCount = [long]$s.SuccessfulReplicationCount
            MissedReplicationCount = [long]$s.MissedReplicationCount; ReplicationErrors = [long]$s.ReplicationErrors
            AverageReplicationSize = if ($s.SuccessfulReplicationCount) { [long]($s.ReplicatedSize / $s.SuccessfulReplicationCount) } else { [long]0 }
            MaximumReplicationSize = [long]$s.MaximumReplicationSize
            MonitoringStartTime = [datetime]$s.MonitoringStartTime; MonitoringEndTime = Get-Date
        }) 'VMName', 'ReplicationState', 'ReplicationHealth'
    }
}

function Reset-VMReplicationStatistics {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$VMName, [string]$ComputerName)
    foreach ($vm in Find-HVReplicatedVM $VMName $ComputerName) {
        $vm.Replication.PSObject.Properties.Remove('Statistics')
        Complete-HVReplication $vm.Replication | Out-Null
        Save-HVVM $vm
    }
}

# Planned failover: Prepare sends the primary's last changes (it must be off) and readies it; on
# the replica, failover makes the replica VM the one to start, until it is completed or stopped.
function Start-VMFailover {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$VMName, [switch]$Prepare, [string]$ComputerName)
    foreach ($vm in Find-HVReplicatedVM $VMName $ComputerName) {
        if ($Prepare -and $vm.Replication.Mode -ne 'Primary') { throw "Only a primary virtual machine is prepared for failover: '$($vm.Name)' is a replica." }
        if (-not $Prepare -and $vm.Replication.Mode -ne 'Replica') { throw "'$($vm.Name)' is a primary virtual machine: its failover is prepared here and started on its replica." }
        Assert-HVReplicationState $vm 'Replicating' 'start the failover'
        if ($Prepare) { Assert-HVVMState $vm 'Off'; Sync-HVReplica $vm $false }
        $vm.Replication.State = if ($Prepare) { 'PreparedForFailover' } else { 'FailedOverWaitingCompletion' }
        Save-HVVM $vm
    }
}

function Stop-VMFailover {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$VMName, [string]$ComputerName)
    foreach ($vm in Find-HVReplicatedVM $VMName $ComputerName) {
        Assert-HVReplicationState $vm 'PreparedForFailover', 'FailedOverWaitingCompletion' 'stop the failover'
        if ($vm.Replication.Mode -eq 'Replica') { Assert-HVVMState $vm 'Off' }
        $vm.Replication.State = 'Replicating'
        Save-HVVM $vm
    }
}

# Commits the failover: the replica VM keeps its state now and loses its recovery points.
function Complete-VMFailover {
    [CmdletBinding(SupportsShouldProcess = $true)]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$VMName, [string]$ComputerName)
    foreach ($vm in Find-HVReplicatedVM $VMName $ComputerName) {
        Assert-HVReplicationState $vm 'FailedOverWaitingCompletion' 'complete the failover'
        if (-not $PSCmdlet.ShouldProcess($vm.Name, 'Complete failover')) { continue }
        $vm.Snapshots = @($vm.Snapshots | Where-Object { $_.SnapshotType -notlike '*Replica' })
        if (-not ($vm.Snapshots | Where-Object { $_.Id -eq $vm.ParentSnapshotId })) { $vm.ParentSnapshotId = $null }
        $vm.Replication.State = 'FailedOver'
        Save-HVVM $vm
    }
}
