# Collects the Ethernet and Wi-Fi adapters of Computer (name, MAC, first IPv4 and IPv6 address)
# through the engine's CollectNetworkDetailsHelper; another computer is asked over PowerShell
# remoting, which makes the same choice with .NET.
class NetworkDetails {
    [string]$Name; [string]$Adapter; [string]$MacAddress; [string]$IPv4; [string]$IPv6
    [string] ToString() { return ($this.Adapter + ' ' + $this.MacAddress + ' ' + $this.IPv4 + ' ' + $this.IPv6).TrimEnd() }
}
try {
    $computer = $%id%Computer%id%
    if ([string]::IsNullOrEmpty($computer) -or @('.', 'localhost', '127.0.0.1', '::1', [Environment]::MachineName) -contains $computer) {
        $details = [PolicyExecutor.CollectNetworkDetailsHelper]::CollectDetails()
    } else {
        $details = Invoke-Command -ComputerName $computer -ErrorAction Stop -ScriptBlock {
            [System.Net.NetworkInformation.NetworkInterface]::GetAllNetworkInterfaces() |
                Where-Object { 'Ethernet', 'Wireless80211' -contains $_.NetworkInterfaceType } | ForEach-Object {
                    $addresses = $_.GetIPProperties().UnicastAddresses | ForEach-Object { $_.Address }
                    [PSCustomObject]@{
                        Adapter     = $_.Description
                        MacAddress  = ($_.GetPhysicalAddress().GetAddressBytes() | ForEach-Object { $_.ToString('X2') }) -join ':'
                        IPv4Address = ($addresses | Where-Object { $_.AddressFamily -eq 'InterNetwork' } | Select-Object -First 1) -as [string]
                        IPv6Address = ($addresses | Where-Object { $_.AddressFamily -eq 'InterNetworkV6' -and -not $_.IsIPv6LinkLocal } | Select-Object -First 1) -as [string]
                    }
                }
        }
    }
    # Name keys each adapter in the results formatter; IPv4 and IPv6 are the activity's field names.
    $adapters = @($details | ForEach-Object {
        [NetworkDetails]@{ Name = $_.Adapter; Adapter = $_.Adapter; MacAddress = $_.MacAddress; IPv4 = $_.IPv4Address; IPv6 = $_.IPv6Address }
    })
    $%id%NetworkAdapters%id% = $adapters
    $msg = 'Network adapters on ' + $computer + ': ' + (($adapters | ForEach-Object { $_.Adapter + ' ' + $_.MacAddress }) -join ', ')
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not collect the network details of ' + $%id%Computer%id% + ': ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
