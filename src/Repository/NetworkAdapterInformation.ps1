# Lists every network adapter of Computer with its state and addresses; another computer is
# asked over PowerShell remoting.
class NetworkAdapter {
    [string]$Name; [string]$Description; [string]$Type; [string]$Status; [string]$MacAddress; [long]$Speed
    [string]$IPAddresses; [string]$Gateways; [string]$DnsServers
    [string] ToString() { return ($this.Name + ' ' + $this.Type + ' ' + $this.Status + ' ' + $this.MacAddress + ' ' + $this.IPAddresses).TrimEnd() }
}
$collect = {
    foreach ($nic in [System.Net.NetworkInformation.NetworkInterface]::GetAllNetworkInterfaces()) {
        $ip = $nic.GetIPProperties()
        [PSCustomObject]@{
            Name        = $nic.Name
            Description = $nic.Description
            Type        = [string]$nic.NetworkInterfaceType
            Status      = [string]$nic.OperationalStatus
            MacAddress  = ($nic.GetPhysicalAddress().GetAddressBytes() | ForEach-Object { $_.ToString('X2') }) -join ':'
            Speed       = $nic.Speed
            IPAddresses = ($ip.UnicastAddresses | ForEach-Object { $_.Address.ToString() }) -join ' '
            Gateways    = ($ip.GatewayAddresses | ForEach-Object { $_.Address.ToString() }) -join ' '
            DnsServers  = ($ip.DnsAddresses | ForEach-Object { $_.ToString() }) -join ' '
        }
    }
}
try {
    $computer = $%id%Computer%id%
    if ([string]::IsNullOrEmpty($computer) -or @('.', 'localhost', '127.0.0.1', '::1', [Environment]::MachineName) -contains $computer) {
        $found = & $collect
    } else {
        $found = Invoke-Command -ComputerName $computer -ScriptBlock $collect -ErrorAction Stop
    }
    $adapters = @($found | ForEach-Object {
        $item = $_; $adapter = [NetworkAdapter]::new()
        foreach ($name in $adapter.PSObject.Properties.Name) { $adapter.$name = $item.$name }
        $adapter
    })
    $%id%NetworkAdapters%id% = $adapters
    $msg = 'Adapters on ' + $computer + ': ' + (($adapters | ForEach-Object { $_.Name }) -join ', ')
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not list the adapters of ' + $%id%Computer%id% + ': ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
