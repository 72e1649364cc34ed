# Stand-in for the Hyper-V resource pool cmdlets: New-, Get-, Set-, Rename- and Remove-VMResourcePool,
# Enable-, Disable- and Reset-VMResourceMetering of a pool, and Measure-VMResourcePool, over
# hosts/<Host>/resourcepools/<Type>/<Name>.json (State.ps1). A pool record also keeps
# ResourceMeteringEnabled, MeteringStartTime and, for an Ethernet pool, VMSwitches (switch Ids).
# A pool's parent is another pool of its type or Primordial (the host's own resources).
# The VMs of a pool are those whose processor (Processor.ResourcePoolName), memory
# (Memory.ResourcePoolName), hard drives or network adapters (PoolName) use it. Metering reads them:
# a VM that is not off holds its startup memory; a VM here runs no code, so uses no processor time;
# the disk allocation is the size of their virtual hard disks (of the pool's drives for a VHD pool).

function Get-HVPoolType([string]$Type) {
    $kind = $script:HVPoolTypes | Where-Object { $_ -eq $Type }
    if (-not $kind) { throw "The resource pool type '$Type' is not valid: use one of $($script:HVPoolTypes -join ', ')." }
    $kind
}

function Get-HVPools([string]$Type) {
    foreach ($kind in $script:HVPoolTypes | Where-Object { -not $Type -or $_ -eq $Type }) { Get-HVRecords ('resourcepools/' + $kind) }
}

# Throws unless ParentName is Primordial or a pool of Type other than Name and the pools under it.
function Assert-HVPoolParent([string]$ParentName, [string]$Type, [string]$Name) {
    if ($ParentName -eq 'Primordial') { return }
    $parent = Find-HVResourcePool $ParentName $Type
    while ($parent) {
        if ($parent.Name -eq $Name) { throw "The resource pool '$ParentName' cannot be the parent of '$Name': it is '$Name' or lies under it." }
        $parent = if ($parent.ParentName -and $parent.ParentName -ne 'Primordial') { Find-HVResourcePool $parent.ParentName $Type }
    }
}

# The VMs that use the pool, and for a VHD pool the drives in it.
function Get-HVPoolVMs($Pool) {
    foreach ($vm in Get-HVVMs) {
        $uses = switch ($Pool.ResourcePoolType) {
            'Processor' { $vm.Processor.ResourcePoolName -eq $Pool.Name }
            'Memory' { $vm.Memory.ResourcePoolName -eq $Pool.Name }
            'VHD' { @($vm.HardDrives.PoolName) -contains $Pool.Name }
            'Ethernet' { @($vm.NetworkAdapters.PoolName) -contains $Pool.Name }
            default { $false }
        }
        if ($uses) { $vm }
    }
}

function ConvertTo-HVPoolObject($Pool) {
    New-HVObject 'VMResourcePool' ([ordered]@{ Name = $Pool.Name; ResourcePoolType = $Pool.ResourcePoolType; ComputerName = $Pool.ComputerName
        ParentName = @(if ($Pool.ParentName) { $Pool.ParentName } else { 'Primordial' }); ResourceMeteringEnabled = [bool]$Pool.ResourceMeteringEnabled
        Paths = @($Pool.Paths | Where-Object { $_ }) }) 'Name', 'ResourcePoolType'
}

function New-VMResourcePool {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Name, [Parameter(Mandatory = $true, Position = 1)][string]$ResourcePoolType,
        [string]$ParentName = 'Primordial', [string[]]$Paths)
    $type = Get-HVPoolType $ResourcePoolType
    if ($Name -eq 'Primordial' -or (Get-HVPools $type | Where-Object { $_.Name -eq $Name })) { throw "A resource pool with the name '$Name' and type '$type' already exists." }
    Assert-HVPoolParent $ParentName $type $Name
    $Paths = @($Paths | Where-Object { $_ })
    if ($type -in 'VHD', 'ISO', 'VFD') {
        if (-not $Paths.Count) { throw "A resource pool of type '$type' needs at least one storage path (Paths)." }
        foreach ($p in $Paths) { if (-not (Test-Path -LiteralPath $p -PathType Container)) { throw "The system cannot find the path specified: '$p'." } }
    } elseif ($Paths.Count) { throw "A resource pool of type '$type' has no storage paths." }
    $pool = [PSCustomObject]@{ Name = $Name; ResourcePoolType = $type; ParentName = $ParentName; Paths = $Paths
        ResourceMeteringEnabled = $false; MeteringStartTime = $null; VMSwitches = @() }
    Save-HVRecord $pool ('resourcepools/' + $type) $Name
    ConvertTo-HVPoolObject (Find-HVResourcePool $Name $type)
}

function Get-VMResourcePool {
    [CmdletBinding()]
    param([Parameter(Position = 0)][string[]]$Name = '*', [Parameter(Position = 1)][string]$ResourcePoolType)
    $type = if ($ResourcePoolType) { Get-HVPoolType $ResourcePoolType }
    $pools = @(Get-HVPools $type)
    foreach ($n in $Name) {
        $found = @($pools | Where-Object { $_.Name -like $n })
        if (-not $found.Count -and -not [WildcardPattern]::ContainsWildcardCharacters($n)) { throw "Hyper-V was unable to find a resource pool with name `"$n`"." }
        $found | ForEach-Object { ConvertTo-HVPoolObject $_ }
    }
}

function Set-VMResourcePool {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Name, [Parameter(Mandatory = $true, Position = 1)][string]$ResourcePoolType,
        [Parameter(Mandatory = $true)][string]$ParentName)
    $pool = Find-HVResourcePool $Name $ResourcePoolType
    Assert-HVPoolParent $ParentName $pool.ResourcePoolType $pool.Name
    $pool | Add-Member -NotePropertyName ParentName -NotePropertyValue $ParentName -Force
    Save-HVRecord $pool
}

# Renames the pool; the pools under it and the VMs that use it follow.
function Rename-VMResourcePool {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Name, [Parameter(Mandatory = $true, Position = 1)][string]$ResourcePoolType,
        [Parameter(Mandatory = $true, Position = 2)][string]$NewName)
    $pool = Find-HVResourcePool $Name $ResourcePoolType
    $type = $pool.ResourcePoolType
    if ($NewName -eq 'Primordial' -or (Get-HVPools $type | Where-Object { $_.Name -eq $NewName })) { throw "A resource pool with the name '$NewName' and type '$type' already exists." }
    foreach ($vm in Get-HVPoolVMs $pool) {
        if ($type -eq 'Processor') { $vm.Processor.ResourcePoolName = $NewName }
        if ($type -eq 'Memory') { $vm.Memory.ResourcePoolName = $NewName }
        $parts = if ($type -eq 'VHD') { $vm.HardDrives } elseif ($type -eq 'Ethernet') { $vm.NetworkAdapters }
        foreach ($part in $parts | Where-Object { $_.PoolName -eq $Name }) { $part.PoolName = $NewName }
        Save-HVVM $vm
    }
    foreach ($child in Get-HVPools $type | Where-Object { $_.ParentName -eq $Name }) { $child.ParentName = $NewName; Save-HVRecord $child }
    Remove-Item -LiteralPath $pool.StateFile -Force
    $pool.StateFile = $null
    $pool.Name = $NewName
    Save-HVRecord $pool ('resourcepools/' + $type) $NewName
}

function Remove-VMResourcePool {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Name, [Parameter(Mandatory = $true, Position = 1)][string]$ResourcePoolType)
    $pool = Find-HVResourcePool $Name $ResourcePoolType
    $children = @(Get-HVPools $pool.ResourcePoolType | Where-Object { $_.ParentName -eq $pool.Name })
    if ($children.Count) { throw "The resource pool '$Name' cannot be removed: it is the parent of $(($children.Name) -join ', ')." }
    Remove-Item -LiteralPath $pool.StateFile -Force
}

function Set-HVPoolMetering([string]$Name, [string]$Type, [bool]$Enabled, [bool]$Reset) {
    $pool = Find-HVResourcePool $Name $Type
    if ($Reset -and -not $pool.ResourceMeteringEnabled) { throw "Resource metering is not enabled for the resource pool '$Name'." }
    if ($Reset -or ($Enabled -and -not $pool.ResourceMeteringEnabled)) { $start = (Get-Date).ToString('o') } else { $start = $pool.MeteringStartTime }
    if (-not $Enabled) { $start = $null }
    $pool | Add-Member -NotePropertyName ResourceMeteringEnabled -NotePropertyValue $Enabled -Force
    $pool | Add-Member -NotePropertyName MeteringStartTime -NotePropertyValue $start -Force
    Save-HVRecord $pool
}

function Enable-VMResourceMetering {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true)][string]$ResourcePoolName, [Parameter(Mandatory = $true)][string]$ResourcePoolType)
    Set-HVPoolMetering $ResourcePoolName $ResourcePoolType $true $false
}

function Disable-VMResourceMetering {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true)][string]$ResourcePoolName, [Parameter(Mandatory = $true)][string]$ResourcePoolType)
    Set-HVPoolMetering $ResourcePoolName $ResourcePoolType $false $false
}

function Reset-VMResourceMetering {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true)][string]$ResourcePoolName, [Parameter(Mandatory = $true)][string]$ResourcePoolType)
    Set-HVPoolMetering $ResourcePoolName $ResourcePoolType $true $true
}

# The pool's use since its metering was enabled or reset: processor in MHz, memory and disk in MB.
function Measure-VMResourcePool {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Name, [Parameter(Mandatory = $true, Position = 1)][string]$ResourcePoolType)
    $pool = Find-HVResourcePool $Name $ResourcePoolType
    if (-not $pool.ResourceMeteringEnabled) { throw "Resource metering is not enabled for the resource pool '$Name'." }
    $vms = @(Get-HVPoolVMs $pool)
    $memory = [long](($vms | Where-Object { $_.State -ne 'Off' } | ForEach-Object { $_.Memory.Startup } | Measure-Object -Sum).Sum / 1MB)
    $drives = @($vms.HardDrives | Where-Object { $_.Path -and ($pool.ResourcePoolType -ne 'VHD' -or $_.PoolName -eq $pool.Name) })
    $disk = [long](($drives | ForEach-Object { (Read-HVDisk $_.Path).Size } | Measure-Object -Sum).Sum / 1MB)
    New-HVObject 'VMResourcePoolReport' ([ordered]@{ Name = $pool.Name; ResourcePoolName = $pool.Name; ResourcePoolType = $pool.ResourcePoolType
        ComputerName = $pool.ComputerName; MeteringDuration = (Get-Date) - [datetime]$pool.MeteringStartTime; AverageProcessorUsage = 0
        AverageMemoryUsage = $memory; MinimumMemoryUsage = $memory; MaximumMemoryUsage = $memory; TotalDiskAllocation = $disk }) 'ResourcePoolName', 'ResourcePoolType'
}
