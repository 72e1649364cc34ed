# Changes the settings of this Hyper-V host that are given (Set-VMHost); empty inputs stay as they
# are. VirtualHardDiskPathDefault and VirtualMachinePathDefault are the default folders of new
# disks and VMs, ResourceMeteringSaveInternal the interval (hh:mm:ss) of saving metering data.
try {
    $given = [ordered]@{
        FibreChannelWwnn = $%id%FibreChannelWwnn%id%
        FibreChannelWwpnMaximum = $%id%FibreChannelWwpnMaximum%id%
        FibreChannelWwpnMinimum = $%id%FibreChannelWwpnMinimum%id%
        MacAddressMaximum = $%id%MacAddressMaximum%id%
        MacAddressMinimum = $%id%MacAddressMinimum%id%
        MaximumStorageMigrations = $%id%MaximumStorageMigrations%id%
        MaximumVirtualMachineMigrations = $%id%MaximumVirtualMachineMigrations%id%
        NumaSpanningEnabled = $%id%Numaspanningenabled%id%
        ResourceMeteringSaveInterval = $%id%ResourceMeteringSaveInternal%id%
        UseAnyNetworkForMigration = $%id%UseAnyNetworkForMigration%id%
        VirtualHardDiskPath = $%id%VirtualHardDiskPathDefault%id%
        VirtualMachineMigrationAuthenticationType = $%id%VirtualMachineMigrationAuthenticationType%id%
        VirtualMachinePath = $%id%VirtualMachinePathDefault%id%
    }
    $params = @{ ErrorAction = 'Stop' }
    foreach ($key in $given.Keys) {
        $value = [string]$given[$key]
        if ($value -eq '') { continue }
        if ($value -eq 'True' -or $value -eq 'False') { $params[$key] = $value -eq 'True' }
        elseif ($key -like 'Maximum*') { $params[$key] = [uint32][double]$value }
        else { $params[$key] = $value }
    }
    if ($params.Count -eq 1) { throw "No host setting was given" }
    Set-VMHost @params
    $msg = "Changed the host settings " + (@($params.Keys | Where-Object { $_ -ne 'ErrorAction' }) -join ', ')
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not change the settings of the Hyper-V host: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
