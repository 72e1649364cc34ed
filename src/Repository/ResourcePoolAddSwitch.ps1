# Adds the virtual switch SwitchName to the Ethernet resource pool ResourcePoolName (Add-VMSwitch).
try {
    $switch = $%id%SwitchName%id%
    $pool = $%id%ResourcePoolName%id%
    Add-VMSwitch -Name $switch -ResourcePoolName $pool -ErrorAction Stop
    $msg = "Added the virtual switch $switch to the resource pool $pool"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not add the virtual switch " + $%id%SwitchName%id% + " to the resource pool " + $%id%ResourcePoolName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
