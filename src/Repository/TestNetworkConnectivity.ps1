# Pings the computer named in To; Status is the reply status code (0 when it answered).
try {
    $ping = New-Object System.Net.NetworkInformation.Ping
    try { $reply = $ping.Send($%id%To%id%, 4000) } finally { $ping.Dispose() }
    $%id%Status%id% = [int]$reply.Status
    if ($reply.Status -ne [System.Net.NetworkInformation.IPStatus]::Success) {
        throw ('no reply, status ' + $reply.Status)
    }
    $msg = $%id%To%id% + ' answered in ' + $reply.RoundtripTime + ' ms'
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not reach ' + $%id%To%id% + ': ' + $_.Exception.GetBaseException().Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
