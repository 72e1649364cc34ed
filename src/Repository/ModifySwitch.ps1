# Changes the virtual switch Name (Set-VMSwitch): Type Internal or Private unbinds it from its
# network adapter; Type External (or an adapter given) binds it to this machine's adapter
# NetAdapterInterfaceDescription; the default flow's minimum bandwidth in bits per second
# (DefaultFlowMinBandwidthAbsolute) or as a weight 0-100 (DefaultFlowMinBandwidthWeight), as the
# switch's bandwidth mode takes it; AllowManagementOS shares it with the host's own system.
try {
    $name = $%id%Name%id%
    $params = @{ Name = $name; ErrorAction = 'Stop' }
    $type = $%id%Type%id%
    $adapter = $%id%NetAdapterInterfaceDescription%id%
    if ($type -in 'Internal', 'Private') { $params.SwitchType = $type }
    elseif (-not [string]::IsNullOrEmpty($adapter)) { $params.NetAdapterInterfaceDescription = $adapter }
    $absolute = [string]$%id%DefaultFlowMinBandwidthAbsolute%id%
    if ($absolute -ne '') { $params.DefaultFlowMinimumBandwidthAbsolute = [long][double]$absolute }
    $weight = [string]$%id%DefaultFlowMinBandwidthWeight%id%
    if ($weight -ne '') { $params.DefaultFlowMinimumBandwidthWeight = [long][double]$weight }
    $management = [string]$%id%AllowManagementOS%id%
    if ($management -ne '') { $params.AllowManagementOS = $management -eq 'True' }
    Set-VMSwitch @params
    $msg = "Changed the settings " + (@($params.Keys | Where-Object { $_ -notin 'Name', 'ErrorAction' }) -join ', ') + " of the virtual switch $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not change the virtual switch " + $%id%Name%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
