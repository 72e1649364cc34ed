# Sets the DNS servers DNSServers (separated by commas or spaces) of the network adapter that has
# the address IPaddr (every adapter with an address, loopback aside, when IPaddr is empty): on
# Windows with Set-DnsClientServerAddress. Linux resolves names with one list of servers for all
# adapters: the nameserver lines of /etc/resolv.conf are replaced; its other lines stay.
try {
    $servers = @(([string]$%id%DNSServers%id%) -split '[,;\s]+' | Where-Object { $_ } | ForEach-Object { [ipaddress]::Parse($_).ToString() })
    if ($servers.Count -eq 0) { throw 'No DNS server is given' }
    $ip = ([string]$%id%IPaddr%id%).Trim()
    $nics = @([System.Net.NetworkInformation.NetworkInterface]::GetAllNetworkInterfaces() | Where-Object {
        $addresses = @($_.GetIPProperties().UnicastAddresses | ForEach-Object { $_.Address.ToString() })
        if ($ip) { $addresses -contains $ip } else { [string]$_.NetworkInterfaceType -ne 'Loopback' -and $addresses.Count -gt 0 }
    })
    if ($nics.Count -eq 0) { throw "No network adapter has the address $ip" }
    if (Get-Command -Name Set-DnsClientServerAddress -ErrorAction SilentlyContinue) {
        foreach ($nic in $nics) { Set-DnsClientServerAddress -InterfaceAlias $nic.Name -ServerAddresses $servers -ErrorAction Stop }
    } else {
        $others = @(Get-Content -LiteralPath '/etc/resolv.conf' -ErrorAction SilentlyContinue | Where-Object { $_ -notmatch '^\s*nameserver\s' })
        Set-Content -LiteralPath '/etc/resolv.conf' -Value ($others + @($servers | ForEach-Object { "nameserver $_" })) -ErrorAction Stop
    }
    $msg = "The DNS servers of " + (($nics | ForEach-Object { $_.Name }) -join ', ') + " are now " + ($servers -join ', ')
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not set the DNS servers " + $%id%DNSServers%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
