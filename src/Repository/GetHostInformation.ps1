# The settings of this Hyper-V host (Get-VMHost). MemoryCapacity is in MB,
# ResourceMeteringSaveInterval a time span (hh:mm:ss); InternalNetworkAdapters and
# ExternalNetworkAdapters name the host's adapters on its internal and external virtual switches.
try {
    $vmHost = Get-VMHost -ErrorAction Stop
    $%id%VirtualHardDiskPath%id% = $vmHost.VirtualHardDiskPath
    $%id%VirtualMachinePath%id% = $vmHost.VirtualMachinePath
    $%id%FullyQualifiedDomainName%id% = $vmHost.FullyQualifiedDomainName
    $%id%Name%id% = $vmHost.Name
    $%id%ComputerName%id% = $vmHost.ComputerName
    $%id%MacAddressMinimum%id% = $vmHost.MacAddressMinimum
    $%id%MacAddressMaximum%id% = $vmHost.MacAddressMaximum
    $%id%MaximumStorageMigrations%id% = $vmHost.MaximumStorageMigrations
    $%id%MaximumVirtualMachineMigrations%id% = $vmHost.MaximumVirtualMachineMigrations
    $%id%VirtualMachineMigrationEnabled%id% = $vmHost.VirtualMachineMigrationEnabled
    $%id%VirtualMachineMigrationAuthenticationType%id% = [string]$vmHost.VirtualMachineMigrationAuthenticationType
    $%id%UseAnyNetworkForMigration%id% = $vmHost.UseAnyNetworkForMigration
    $%id%FibreChannelWwnn%id% = $vmHost.FibreChannelWwnn
    $%id%FibreChannelWwpnMaximum%id% = $vmHost.FibreChannelWwpnMaximum
    $%id%FibreChannelWwpnMinimum%id% = $vmHost.FibreChannelWwpnMinimum
    $%id%LogicalProcessorCount%id% = $vmHost.LogicalProcessorCount
    $%id%MemoryCapacity%id% = [int]($vmHost.MemoryCapacity / 1MB)
    $%id%ResourceMeteringSaveInterval%id% = $vmHost.ResourceMeteringSaveInterval.ToString()
    $%id%NumaSpanningEnabled%id% = $vmHost.NumaSpanningEnabled
    $%id%IovSupport%id% = $vmHost.IovSupport
    $%id%InternalNetworkAdapters%id% = @($vmHost.InternalNetworkAdapters)
    $%id%ExternalNetworkAdapters%id% = @($vmHost.ExternalNetworkAdapters)
    $%id%IovSupportReasons%id% = @($vmHost.IovSupportReasons)
    $msg = "Read the settings of the Hyper-V host " + $vmHost.Name
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not read the settings of the Hyper-V host: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
