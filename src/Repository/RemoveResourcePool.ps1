# Removes the resource pool ResourcePoolName of type ResourcePoolType (Remove-VMResourcePool).
try {
    $name = $%id%ResourcePoolName%id%
    $type = $%id%ResourcePoolType%id%
    Remove-VMResourcePool -Name $name -ResourcePoolType $type -ErrorAction Stop
    $msg = "Removed the $type resource pool $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not remove the resource pool " + $%id%ResourcePoolName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
