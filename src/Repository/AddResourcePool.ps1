# Creates the resource pool ResourcePoolName of type ResourcePoolType (Ethernet, Memory, Processor,
# FibreChannelPort, ...; storage pools: AddStorageResourcePool) with New-VMResourcePool, under the
# pool ParentName of that type, or under Primordial (the host's own resources) when empty.
try {
    $name = $%id%ResourcePoolName%id%
    $type = $%id%ResourcePoolType%id%
    $params = @{ Name = $name; ResourcePoolType = $type; ErrorAction = 'Stop' }
    $parent = $%id%ParentName%id%
    if (-not [string]::IsNullOrEmpty($parent)) { $params.ParentName = $parent }
    New-VMResourcePool @params | Out-Null
    $msg = "Created the $type resource pool $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not create the resource pool " + $%id%ResourcePoolName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
