# Stand-in for the Hyper-V virtual switch cmdlets: New-, Get-, Set- and Rename-VMSwitch,
# Get-VMSwitchExtension, and Add-/Remove-VMSwitch of an Ethernet resource pool, over
# hosts/<Host>/switches/<Name>.json (State.ps1). A switch record also keeps NetAdapterName,
# BandwidthReservationMode, DefaultFlowMinimumBandwidthAbsolute/-Weight and its Extensions
# ({ Name, Enabled }). An external switch is bound to a network adapter of this machine. Every
# switch gets the extensions installed on the host: the host's SwitchExtensions in host.json, or
# those Hyper-V installs ($HVSwitchExtensions).

$script:HVSwitchExtensions = @(
    [PSCustomObject]@{ Name = 'Microsoft Windows Filtering Platform'; Vendor = 'Microsoft'; ExtensionType = 'Filter'; Enabled = $true }
    [PSCustomObject]@{ Name = 'Microsoft NDIS Capture'; Vendor = 'Microsoft'; ExtensionType = 'Monitoring'; Enabled = $false })

function Get-HVSwitchExtensionTypes {
    $installed = (Get-HVHost).SwitchExtensions
    if ($installed) { $installed } else { $script:HVSwitchExtensions }
}

# The network adapter of this machine with this name or description.
function Find-HVNetAdapter([string]$Name, [string]$Description) {
    $nic = [System.Net.NetworkInformation.NetworkInterface]::GetAllNetworkInterfaces() | Where-Object {
        $_.NetworkInterfaceType -ne 'Loopback' -and (($Name -and $_.Name -eq $Name) -or ($Description -and $_.Description -eq $Description)) } | Select-Object -First 1
    if (-not $nic) { throw "Hyper-V was unable to find the network adapter '$Name$Description' on this computer." }
    $bound = Get-HVRecords 'switches' | Where-Object { $_.SwitchType -eq 'External' -and $_.NetAdapterInterfaceDescription -eq $nic.Description }
    if ($bound) { throw "The network adapter '$($nic.Name)' is already bound to the external virtual switch '$($bound.Name)'." }
    $nic
}

# The switch Name with the fields this file uses (a switch seeded with fewer gets their defaults).
function Get-HVSwitch([string]$Name) {
    Merge-HVDefaults (Find-HVSwitch $Name) ([ordered]@{ NetAdapterInterfaceDescription = ''; NetAdapterName = ''; AllowManagementOS = $false; Notes = ''
        BandwidthReservationMode = 'Weight'; DefaultFlowMinimumBandwidthAbsolute = 0; DefaultFlowMinimumBandwidthWeight = 0; Extensions = @() })
}

function ConvertTo-HVSwitchObject($Switch) {
    New-HVObject 'VMSwitch' ([ordered]@{ Name = $Switch.Name; Id = $Switch.Id; SwitchType = $Switch.SwitchType; ComputerName = $Switch.ComputerName
        NetAdapterInterfaceDescription = [string]$Switch.NetAdapterInterfaceDescription; AllowManagementOS = [bool]$Switch.AllowManagementOS
        Notes = [string]$Switch.Notes; BandwidthReservationMode = $Switch.BandwidthReservationMode
        DefaultFlowMinimumBandwidthAbsolute = [long]$Switch.DefaultFlowMinimumBandwidthAbsolute
        DefaultFlowMinimumBandwidthWeight = [long]$Switch.DefaultFlowMinimumBandwidthWeight }) 'Name', 'SwitchType'
}

function New-VMSwitch {
    [CmdletBinding(DefaultParameterSetName = 'External')]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Name, [Parameter(ParameterSetName = 'External', Mandatory = $true)][string]$NetAdapterName,
        [Parameter(ParameterSetName = 'Type', Mandatory = $true)][ValidateSet('Internal', 'Private')][string]$SwitchType,
        [bool]$AllowManagementOS = $true, [ValidateSet('Default', 'Weight', 'Absolute', 'None')][string]$MinimumBandwidthMode = 'Default', [string]$Notes)
    if (Get-HVRecords 'switches' | Where-Object { $_.Name -eq $Name }) { throw "A virtual switch with the name '$Name' already exists." }
    $switch = [PSCustomObject]@{ Name = $Name; Id = [guid]::NewGuid().ToString(); SwitchType = 'Internal'; NetAdapterInterfaceDescription = ''
        NetAdapterName = ''; AllowManagementOS = $true; Notes = $Notes
        BandwidthReservationMode = if ($MinimumBandwidthMode -eq 'Default') { 'Weight' } else { $MinimumBandwidthMode }
        DefaultFlowMinimumBandwidthAbsolute = 0; DefaultFlowMinimumBandwidthWeight = 0
        Extensions = @(Get-HVSwitchExtensionTypes | ForEach-Object { [PSCustomObject]@{ Name = $_.Name; Enabled = [bool]$_.Enabled } }) }
    if ($NetAdapterName) {
        $nic = Find-HVNetAdapter $NetAdapterName
        $switch.SwitchType = 'External'; $switch.NetAdapterName = $nic.Name; $switch.NetAdapterInterfaceDescription = $nic.Description
        $switch.AllowManagementOS = $AllowManagementOS
    } else { $switch.SwitchType = $SwitchType; $switch.AllowManagementOS = $SwitchType -eq 'Internal' }
    Save-HVRecord $switch 'switches' $Name
    ConvertTo-HVSwitchObject (Get-HVSwitch $Name)
}

function Get-VMSwitch {
    [CmdletBinding()]
    param([Parameter(Position = 0)][string[]]$Name = '*', [ValidateSet('External', 'Internal', 'Private')][string]$SwitchType, [string]$ResourcePoolName)
    $switches = @(Get-HVRecords 'switches')
    foreach ($n in $Name) {
        $found = @($switches | Where-Object { $_.Name -like $n -and (-not $SwitchType -or $_.SwitchType -eq $SwitchType) })
        if (-not $found.Count -and -not [WildcardPattern]::ContainsWildcardCharacters($n)) { Find-HVSwitch $n | Out-Null }
        if ($ResourcePoolName) {
            $ids = @((Find-HVResourcePool $ResourcePoolName 'Ethernet').VMSwitches)
            $found = @($found | Where-Object { $ids -contains $_.Id })
        }
        $found | ForEach-Object { ConvertTo-HVSwitchObject (Get-HVSwitch $_.Name) }
    }
}

# Changes the switch: SwitchType Internal or Private unbinds it from its adapter; an adapter
# (NetAdapterInterfaceDescription) makes it external; the default flow's minimum bandwidth is set
# in the unit of the switch's BandwidthReservationMode (bits per second or a weight 0-100).
function Set-VMSwitch {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Name, [ValidateSet('Internal', 'Private')][string]$SwitchType,
        [string]$NetAdapterInterfaceDescription, [bool]$AllowManagementOS, [long]$DefaultFlowMinimumBandwidthAbsolute,
        [ValidateRange(0, 100)][long]$DefaultFlowMinimumBandwidthWeight)
    $switch = Get-HVSwitch $Name
    foreach ($unit in 'Absolute', 'Weight') {
        if ($PSBoundParameters.ContainsKey("DefaultFlowMinimumBandwidth$unit")) {
            if ($switch.BandwidthReservationMode -ne $unit) { throw "The minimum bandwidth of the virtual switch '$Name' is set by $($switch.BandwidthReservationMode), not by $unit." }
            $switch."DefaultFlowMinimumBandwidth$unit" = $PSBoundParameters["DefaultFlowMinimumBandwidth$unit"]
        }
    }
    if ($NetAdapterInterfaceDescription -and $NetAdapterInterfaceDescription -ne $switch.NetAdapterInterfaceDescription) {
        $nic = Find-HVNetAdapter '' $NetAdapterInterfaceDescription
        $switch.SwitchType = 'External'
        $switch.NetAdapterInterfaceDescription = $nic.Description
        $switch.NetAdapterName = $nic.Name
    } elseif ($SwitchType) {
        $switch.SwitchType = $SwitchType
        $switch.NetAdapterInterfaceDescription = $switch.NetAdapterName = ''
        $switch.AllowManagementOS = $SwitchType -eq 'Internal'
    }
    if ($PSBoundParameters.ContainsKey('AllowManagementOS')) {
        if ($switch.SwitchType -ne 'External') { throw "The management operating system setting applies to an external virtual switch only." }
        $switch.AllowManagementOS = $AllowManagementOS
    }
    Save-HVRecord $switch
}

# Renames the switch; the network adapters of the VMs on it follow.
function Rename-VMSwitch {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Name, [Parameter(Mandatory = $true, Position = 1)][string]$NewName)
    $switch = Find-HVSwitch $Name
    if (Get-HVRecords 'switches' | Where-Object { $_.Name -eq $NewName -and $_.Id -ne $switch.Id }) { throw "A virtual switch with the name '$NewName' already exists." }
    Remove-Item -LiteralPath $switch.StateFile -Force
    $switch.StateFile = $null
    $switch.Name = $NewName
    Save-HVRecord $switch 'switches' $NewName
    foreach ($vm in Get-HVVMs) {
        $nics = @($vm.NetworkAdapters | Where-Object { $_.SwitchName -eq $Name })
        foreach ($nic in $nics) { $nic.SwitchName = $NewName }
        if ($nics.Count) { Save-HVVM $vm }
    }
}

function Get-VMSwitchExtension {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$VMSwitchName)
    $switch = Get-HVSwitch $VMSwitchName
    $enabled = @{}
    foreach ($e in $switch.Extensions) { $enabled[$e.Name] = [bool]$e.Enabled }
    foreach ($type in Get-HVSwitchExtensionTypes) {
        $on = if ($enabled.ContainsKey($type.Name)) { $enabled[$type.Name] } else { [bool]$type.Enabled }
        New-HVObject 'VMSwitchExtension' ([ordered]@{ Name = $type.Name; Vendor = $type.Vendor; ExtensionType = $type.ExtensionType
            Enabled = $on; Running = $on; SwitchName = $switch.Name; SwitchId = $switch.Id; ComputerName = $switch.ComputerName }) 'Name', 'Enabled'
    }
}

# Adds the switch to the Ethernet resource pool (the pool keeps the switches' Ids).
function Add-VMSwitch {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$Name, [Parameter(Mandatory = $true)][string]$ResourcePoolName)
    $pool = Find-HVResourcePool $ResourcePoolName 'Ethernet'
    $ids = @($pool.VMSwitches | Where-Object { $_ })
    foreach ($n in $Name) {
        $switch = Find-HVSwitch $n
        if ($ids -contains $switch.Id) { throw "The virtual switch '$n' is already in the resource pool '$($pool.Name)'." }
        $ids += $switch.Id
    }
    $pool | Add-Member -NotePropertyName VMSwitches -NotePropertyValue $ids -Force
    Save-HVRecord $pool
}

function Remove-VMSwitch {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$Name, [Parameter(Mandatory = $true)][string]$ResourcePoolName)
    $pool = Find-HVResourcePool $ResourcePoolName 'Ethernet'
    foreach ($n in $Name) {
        $switch = Find-HVSwitch $n
        if (@($pool.VMSwitches) -notcontains $switch.Id) { throw "The virtual switch '$n' is not in the resource pool '$($pool.Name)'." }
        $pool.VMSwitches = @($pool.VMSwitches | Where-Object { $_ -ne $switch.Id })
    }
    Save-HVRecord $pool
}
