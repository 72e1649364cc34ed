# Adds the network adapter NicName, connected to the virtual switch SwitchName, to the virtual
# machine VMName (Add-VMNetworkAdapter); IsLegacy True makes it a legacy (emulated) adapter. The VM
# must be off.
try {
    $name = $%id%VMName%id%
    $nic = $%id%NicName%id%
    $switch = $%id%SwitchName%id%
    Add-VMNetworkAdapter -VMName $name -Name $nic -SwitchName $switch -IsLegacy ($%id%IsLegacy%id% -eq 'True') -ErrorAction Stop
    $msg = "Added the network adapter $nic on the switch $switch to the virtual machine $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not add a network adapter to the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
