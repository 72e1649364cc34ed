# The settings of the network adapter NicName of the virtual machine VMName (Get-VMNetworkAdapter);
# Status and IPAddresses are comma-separated lists.
try {
    $name = $%id%VMName%id%
    $nicName = $%id%NicName%id%
    $nic = Get-VMNetworkAdapter -VMName $name -ErrorAction Stop | Where-Object { $_.Name -eq $nicName } | Select-Object -First 1
    if (-not $nic) { throw "The virtual machine $name has no network adapter named $nicName" }
    $%id%Name%id% = $nic.Name
    $%id%Id%id% = $nic.Id
    $%id%IsLegacy%id% = $nic.IsLegacy
    $%id%IsManagementOs%id% = $nic.IsManagementOs
    $%id%SwitchName%id% = [string]$nic.SwitchName
    $%id%SwitchId%id% = [string]$nic.SwitchId
    $%id%Connected%id% = $nic.Connected
    $%id%PoolName%id% = [string]$nic.PoolName
    $%id%MacAddress%id% = $nic.MacAddress
    $%id%DynamicMacAddressEnabled%id% = $nic.DynamicMacAddressEnabled
    $%id%MacAddressSpoofing%id% = [string]$nic.MacAddressSpoofing
    $%id%AllowTeaming%id% = [string]$nic.AllowTeaming
    $%id%VirtualSubnetId%id% = [int]$nic.VirtualSubnetId
    $%id%VMQWeight%id% = [int]$nic.VMQWeight
    $%id%VMQUsage%id% = [string]$nic.VMQUsage
    $%id%IOVWeight%id% = [int]$nic.IOVWeight
    $%id%IOVUsage%id% = [string]$nic.IOVUsage
    $%id%BandwidthPercentage%id% = [string]$nic.BandwidthPercentage
    $%id%Status%id% = @($nic.Status) -join ', '
    $%id%IPAddresses%id% = @($nic.IPAddresses) -join ', '
    $msg = "Read the network adapter $nicName of the virtual machine $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not read the network adapter " + $%id%NicName%id% + " of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
