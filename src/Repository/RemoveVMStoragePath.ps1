# Removes the folder Path from the storage paths of the resource pool ResourcePoolName of type
# ResourcePoolType (VHD, ISO or VFD) of this Hyper-V host (Remove-VMStoragePath).
try {
    $path = $%id%Path%id%
    $pool = $%id%ResourcePoolName%id%
    Remove-VMStoragePath -Path $path -ResourcePoolName $pool -ResourcePoolType $%id%ResourcePoolType%id% -ErrorAction Stop
    $msg = "Removed the storage path $path from the resource pool $pool"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not remove the storage path " + $%id%Path%id% + " from the resource pool " + $%id%ResourcePoolName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
