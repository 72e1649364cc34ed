# Starts the metering period of the resource pool ResourcePoolName of type ResourcePoolType anew
# (Reset-VMResourceMetering); its metering must be enabled.
try {
    $name = $%id%ResourcePoolName%id%
    Reset-VMResourceMetering -ResourcePoolName $name -ResourcePoolType $%id%ResourcePoolType%id% -ErrorAction Stop
    $msg = "Reset metering of the resource pool $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not reset metering of the resource pool " + $%id%ResourcePoolName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
