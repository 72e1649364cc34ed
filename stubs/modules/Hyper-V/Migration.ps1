# Stand-in for the Hyper-V live migration cmdlets: Enable- and Disable-VMMigration (the host's
# VirtualMachineMigrationEnabled, which Move-VM needs on both hosts) and Add-, Get-, Set- and
# Remove-VMMigrationNetwork, the networks the host takes for live migration, kept in
# hosts/<Host>/host.json (State.ps1) as MigrationNetworks: [ { Subnet, Priority } ]. A subnet is
# an IPv4 or IPv6 network prefix (192.168.10.0/24); a lower priority is taken first.

function Set-HVMigrationEnabled([string]$ComputerName, [bool]$Enabled) {
    $h = Get-HVHost $ComputerName
    $h.VirtualMachineMigrationEnabled = $Enabled
    Save-HVHost $h
}

function Enable-VMMigration {
    [CmdletBinding()]
    param([string]$ComputerName)
    Set-HVMigrationEnabled $ComputerName $true
}

function Disable-VMMigration {
    [CmdletBinding()]
    param([string]$ComputerName)
    Set-HVMigrationEnabled $ComputerName $false
}

function Get-HVMigrationNetworks($HostRecord) { @($HostRecord.MigrationNetworks | Where-Object { $_ }) }

# The subnet in its usual form (192.168.10.0/24); anything else is an error.
function ConvertTo-HVSubnet([string]$Subnet) {
    try { [System.Net.IPNetwork]::Parse($Subnet).ToString() }
    catch { throw "'$Subnet' is not a valid subnet: give a network address and prefix length, such as 192.168.10.0/24." }
}

function Find-HVMigrationNetwork($HostRecord, [string]$Subnet) {
    $subnet = ConvertTo-HVSubnet $Subnet
    $network = Get-HVMigrationNetworks $HostRecord | Where-Object { $_.Subnet -eq $subnet }
    if (-not $network) { throw "No migration network with the subnet '$subnet' exists on '$($HostRecord.Name)'." }
    $network
}

function Set-HVMigrationNetworks($HostRecord, $Networks) {
    $HostRecord | Add-Member -NotePropertyName MigrationNetworks -NotePropertyValue @($Networks | Sort-Object -Property Priority) -Force
    Save-HVHost $HostRecord
}

function ConvertTo-HVMigrationNetworkObject($Network, [string]$ComputerName) {
    New-HVObject 'VMMigrationNetwork' ([ordered]@{ Subnet = $Network.Subnet; Priority = [uint32]$Network.Priority; ComputerName = $ComputerName }) 'Subnet', 'Priority'
}

# Without a priority the network comes after the host's others.
function Add-VMMigrationNetwork {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Subnet, [Parameter(Position = 1)][uint32]$Priority, [switch]$PassThru,
        [string]$ComputerName)
    $h = Get-HVHost $ComputerName
    $networks = Get-HVMigrationNetworks $h
    $subnet = ConvertTo-HVSubnet $Subnet
    if ($networks | Where-Object { $_.Subnet -eq $subnet }) { throw "The migration network '$subnet' already exists on '$($h.Name)'." }
    if (-not $PSBoundParameters.ContainsKey('Priority')) { $Priority = [uint32](($networks.Priority | Measure-Object -Maximum).Maximum) + 1 }
    $network = [PSCustomObject][ordered]@{ Subnet = $subnet; Priority = $Priority }
    Set-HVMigrationNetworks $h (@($networks) + $network)
    if ($PassThru) { ConvertTo-HVMigrationNetworkObject $network $h.Name }
}

# The networks whose subnet matches Subnet (wildcards allowed) and, when given, with one of the priorities.
function Get-VMMigrationNetwork {
    [CmdletBinding()]
    param([Parameter(Position = 0)][string]$Subnet = '*', [uint32[]]$Priority, [string]$ComputerName)
    $h = Get-HVHost $ComputerName
    Get-HVMigrationNetworks $h | Where-Object { $_.Subnet -like $Subnet -and (-not $Priority -or $Priority -contains $_.Priority) } |
        ForEach-Object { ConvertTo-HVMigrationNetworkObject $_ $h.Name }
}

function Set-VMMigrationNetwork {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Subnet, [string]$NewSubnet, [uint32]$NewPriority, [string]$ComputerName)
    $h = Get-HVHost $ComputerName
    $network = Find-HVMigrationNetwork $h $Subnet
    if ($NewSubnet) {
        $new = ConvertTo-HVSubnet $NewSubnet
        if ($new -ne $network.Subnet -and (Get-HVMigrationNetworks $h | Where-Object { $_.Subnet -eq $new })) { throw "The migration network '$new' already exists on '$($h.Name)'." }
        $network.Subnet = $new
    }
    if ($PSBoundParameters.ContainsKey('NewPriority')) { $network.Priority = $NewPriority }
    Set-HVMigrationNetworks $h (Get-HVMigrationNetworks $h)
}

function Remove-VMMigrationNetwork {
    [CmdletBinding(SupportsShouldProcess = $true)]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Subnet, [string]$ComputerName)
    $h = Get-HVHost $ComputerName
    $network = Find-HVMigrationNetwork $h $Subnet
    if ($PSCmdlet.ShouldProcess($network.Subnet, 'Remove migration network')) {
        Set-HVMigrationNetworks $h (Get-HVMigrationNetworks $h | Where-Object { $_ -ne $network })
    }
}
