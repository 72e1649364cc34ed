# Adds the folder Path to the storage paths of the resource pool ResourcePoolName of type
# ResourcePoolType (VHD, ISO or VFD) of the Hyper-V host this script runs on (Add-VMStoragePath:
# Virtual Machine Manager has no cmdlet for a resource pool's storage paths).
try {
    $path = $%id%Path%id%
    $pool = $%id%ResourcePoolName%id%
    Add-VMStoragePath -Path $path -ResourcePoolName $pool -ResourcePoolType $%id%ResourcePoolType%id% -ErrorAction Stop
    $msg = "Added the storage path $path to the resource pool $pool"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not add the storage path " + $%id%Path%id% + " to the resource pool " + $%id%ResourcePoolName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
