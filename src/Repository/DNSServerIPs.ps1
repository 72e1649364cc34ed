# The addresses of the DNS servers the network adapters of Computer use (another computer is asked
# over PowerShell remoting); on Linux they are the resolver's, from /etc/resolv.conf.
$collect = {
    [System.Net.NetworkInformation.NetworkInterface]::GetAllNetworkInterfaces() | ForEach-Object { $_.GetIPProperties().DnsAddresses } |
        ForEach-Object { $_.ToString() } | Select-Object -Unique
}
try {
    $computer = $%id%Computer%id%
    if ([string]::IsNullOrEmpty($computer) -or @('.', 'localhost', '127.0.0.1', '::1', [Environment]::MachineName) -contains $computer) {
        $servers = @(& $collect)
    } else {
        $servers = @(Invoke-Command -ComputerName $computer -ScriptBlock $collect -ErrorAction Stop)
    }
    $%id%DNSServerIPlist%id% = $servers
    $msg = "The DNS servers of $computer" + ': ' + ($servers -join ', ')
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not read the DNS servers of " + $%id%Computer%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
