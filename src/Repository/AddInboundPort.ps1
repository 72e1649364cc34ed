# Opens the inbound port Port for the protocol Protocol (TCP or UDP) in the Windows firewall: a new
# rule named PortName that allows it (New-NetFirewallRule).
try {
    $port = [int][double]$%id%Port%id%
    $protocol = $%id%Protocol%id%
    New-NetFirewallRule -DisplayName $%id%PortName%id% -Direction Inbound -Protocol $protocol -LocalPort $port -Action Allow -ErrorAction Stop | Out-Null
    $msg = "Opened the inbound $protocol port $port as " + $%id%PortName%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not open the inbound port " + $%id%Port%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
