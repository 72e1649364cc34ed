# Creates the external virtual switch Name on this machine's network adapter NetAdapterName
# (New-VMSwitch), shared with the host's own operating system when AllowManagementOS is true, its
# minimum bandwidth set by MinimumBandwidthMode (Default, Weight, Absolute or None), with Notes.
try {
    $name = $%id%Name%id%
    $params = @{ Name = $name; NetAdapterName = $%id%NetAdapterName%id%; AllowManagementOS = $%id%AllowManagementOS%id% -ne 'False'; ErrorAction = 'Stop' }
    $mode = $%id%MinimumBandwidthMode%id%
    if (-not [string]::IsNullOrEmpty($mode)) { $params.MinimumBandwidthMode = $mode }
    $notes = $%id%Notes%id%
    if (-not [string]::IsNullOrEmpty($notes)) { $params.Notes = $notes }
    $switch = New-VMSwitch @params
    $msg = "Created the " + $switch.SwitchType + " virtual switch $name on " + $switch.NetAdapterInterfaceDescription
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not create the virtual switch " + $%id%Name%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
