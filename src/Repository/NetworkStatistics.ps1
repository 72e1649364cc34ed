# Lists this computer's TCP connections and its TCP and UDP listeners, as netstat does. FilterType
# All keeps every entry; any other FilterType names the field (Protocol, LocalAddress, LocalPort,
# RemoteAddress, RemotePort, State) that must match Filter, wildcards allowed.
class NetworkEntry {
    [string]$Protocol; [string]$LocalAddress; [int]$LocalPort; [string]$RemoteAddress; [int]$RemotePort; [string]$State
    [string] ToString() {
        $remote = $(if ($this.RemoteAddress) { ' ' + $this.RemoteAddress + ':' + $this.RemotePort } else { '' })
        return ($this.Protocol + ' ' + $this.LocalAddress + ':' + $this.LocalPort + $remote + ' ' + $this.State).TrimEnd()
    }
}
try {
    $fields = 'Protocol', 'LocalAddress', 'LocalPort', 'RemoteAddress', 'RemotePort', 'State'
    $filterType = $%id%FilterType%id%
    if ($filterType -ne 'All' -and $fields -notcontains $filterType) {
        throw ('Unknown filter type ' + $filterType + '; use All or one of ' + ($fields -join ', '))
    }
    $props = [System.Net.NetworkInformation.IPGlobalProperties]::GetIPGlobalProperties()
    $entry = { param($protocol, $local, $remote, $state)
        [NetworkEntry]@{
            Protocol = $protocol; LocalAddress = $local.Address.ToString(); LocalPort = $local.Port
            RemoteAddress = $(if ($remote) { $remote.Address.ToString() } else { '' }); RemotePort = $(if ($remote) { $remote.Port } else { 0 })
            State = $state
        }
    }
    $all = @($props.GetActiveTcpConnections() | ForEach-Object { & $entry 'TCP' $_.LocalEndPoint $_.RemoteEndPoint ([string]$_.State) }) +
        @($props.GetActiveTcpListeners() | ForEach-Object { & $entry 'TCP' $_ $null 'Listen' }) +
        @($props.GetActiveUdpListeners() | ForEach-Object { & $entry 'UDP' $_ $null '' })
    if ($filterType -eq 'All') { $found = $all } else { $found = @($all | Where-Object { [string]$_.$filterType -like $%id%Filter%id% }) }
    $%id%NetworkObjects%id% = $found
    $msg = [string]$found.Count + ' of ' + $all.Count + ' network entries match ' + $filterType + ' ' + $%id%Filter%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not read the network statistics: ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
