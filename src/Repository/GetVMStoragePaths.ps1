# The storage paths of the resource pool ResourcePoolName of type ResourcePoolType (VHD, ISO or VFD)
# of this Hyper-V host (Get-VMStoragePath), and their number.
try {
    $pool = $%id%ResourcePoolName%id%
    $paths = @(Get-VMStoragePath -ResourcePoolName $pool -ResourcePoolType $%id%ResourcePoolType%id% -ErrorAction Stop)
    $%id%StoragePaths%id% = $paths
    $%id%StoragePathCount%id% = $paths.Count
    $msg = "Found " + $paths.Count + " storage paths of the resource pool $pool"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the storage paths of the resource pool " + $%id%ResourcePoolName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
