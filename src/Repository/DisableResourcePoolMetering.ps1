# Stops metering the use of the resource pool ResourcePoolName of type ResourcePoolType
# (Disable-VMResourceMetering).
try {
    $name = $%id%ResourcePoolName%id%
    Disable-VMResourceMetering -ResourcePoolName $name -ResourcePoolType $%id%ResourcePoolType%id% -ErrorAction Stop
    $msg = "Disabled metering of the resource pool $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not disable metering of the resource pool " + $%id%ResourcePoolName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
