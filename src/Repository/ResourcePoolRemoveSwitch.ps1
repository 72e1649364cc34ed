# Removes the virtual switch SwitchName from the Ethernet resource pool ResourcePoolName
# (Remove-VMSwitch -ResourcePoolName); the switch itself stays.
try {
    $switch = $%id%SwitchName%id%
    $pool = $%id%ResourcePoolName%id%
    Remove-VMSwitch -Name $switch -ResourcePoolName $pool -ErrorAction Stop
    $msg = "Removed the virtual switch $switch from the resource pool $pool"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not remove the virtual switch " + $%id%SwitchName%id% + " from the resource pool " + $%id%ResourcePoolName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
