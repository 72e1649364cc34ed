# Closes the inbound port Port for the protocol Protocol in the Windows firewall: removes the
# inbound rules named PortName for that port and protocol (Get-NetFirewallRule,
# Get-NetFirewallPortFilter, Remove-NetFirewallRule).
try {
    $name = $%id%PortName%id%
    $port = [string][int][double]$%id%Port%id%
    $protocol = $%id%Protocol%id%
    $rules = @(Get-NetFirewallRule -DisplayName $name -ErrorAction Stop | Where-Object {
        $filter = $_ | Get-NetFirewallPortFilter
        [string]$_.Direction -eq 'Inbound' -and $filter.Protocol -eq $protocol -and @($filter.LocalPort) -contains $port
    })
    if ($rules.Count -eq 0) { throw "There is no inbound rule $name for the $protocol port $port" }
    foreach ($rule in $rules) { Remove-NetFirewallRule -Name $rule.Name -ErrorAction Stop }
    $msg = "Closed the inbound $protocol port $port of $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not close the inbound port " + $%id%Port%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
