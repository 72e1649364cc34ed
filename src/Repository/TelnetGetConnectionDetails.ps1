# The details of the open telnet session's TcpClient: its remote end point, Connected, Available
# (bytes received and not yet read), buffer sizes and timeouts.
try {
    $session = $global:TelnetSession
    if (-not $session) { throw 'No telnet session is open.' }
    $client = $session.Client
    $end = $client.Client.RemoteEndPoint
    $%id%TelnetConnectionClient%id% = [string]$(if ($end.Address.IsIPv4MappedToIPv6) { $end.Address.MapToIPv4() } else { $end.Address }) + ':' + $end.Port
    $%id%IsConnected%id% = $client.Connected
    $%id%IsConnectionAvailable%id% = $client.Available
    $%id%ReceiveBufferSize%id% = $client.ReceiveBufferSize
    $%id%SendBufferSize%id% = $client.SendBufferSize
    $%id%ReceiveTimeout%id% = $client.ReceiveTimeout
    $%id%SendTimeout%id% = $client.SendTimeout
    $msg = 'Telnet session to ' + $%id%TelnetConnectionClient%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not read the telnet session details: ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
