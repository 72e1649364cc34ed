# Stand-in for the Hyper-V storage path cmdlets Get-, Add- and Remove-VMStoragePath: the Paths list
# of a storage resource pool (VHD, ISO or VFD) in hosts/<Host>/resourcepools/<Type>/<Name>.json
# (State.ps1). A path must be a folder of this machine.

function Get-VMStoragePath {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true)][string]$ResourcePoolName, [Parameter(Mandatory = $true)][ValidateSet('VHD', 'ISO', 'VFD')][string]$ResourcePoolType,
        [string]$ComputerName)
    $pool = Find-HVResourcePool $ResourcePoolName $ResourcePoolType $ComputerName
    foreach ($path in $pool.Paths) {
        New-HVObject 'VMStoragePath' ([ordered]@{ Path = $path; ResourcePoolName = $pool.Name; ResourcePoolType = $pool.ResourcePoolType
            ComputerName = $pool.ComputerName }) 'Path'
    }
}

function Add-VMStoragePath {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$Path, [Parameter(Mandatory = $true)][string]$ResourcePoolName,
        [Parameter(Mandatory = $true)][ValidateSet('VHD', 'ISO', 'VFD')][string]$ResourcePoolType, [string]$ComputerName)
    $pool = Find-HVResourcePool $ResourcePoolName $ResourcePoolType $ComputerName
    foreach ($p in $Path) {
        if (-not (Test-Path -LiteralPath $p -PathType Container)) { throw "The system cannot find the path specified: '$p'." }
        if (@($pool.Paths) -contains $p) { throw "The resource pool '$($pool.Name)' already holds the storage path '$p'." }
        $pool | Add-Member -NotePropertyName Paths -NotePropertyValue (@($pool.Paths | Where-Object { $_ }) + $p) -Force
    }
    Save-HVRecord $pool
}

function Remove-VMStoragePath {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$Path, [Parameter(Mandatory = $true)][string]$ResourcePoolName,
        [Parameter(Mandatory = $true)][ValidateSet('VHD', 'ISO', 'VFD')][string]$ResourcePoolType, [string]$ComputerName)
    $pool = Find-HVResourcePool $ResourcePoolName $ResourcePoolType $ComputerName
    foreach ($p in $Path) {
        if (@($pool.Paths) -notcontains $p) { throw "The resource pool '$($pool.Name)' holds no storage path '$p'." }
        $pool.Paths = @($pool.Paths | Where-Object { $_ -ne $p })
    }
    Save-HVRecord $pool
}
