# The zones of the DNS server Computer (this computer when empty) (Get-DnsServerZone): name, type
# and whether each is stored in Active Directory, is a reverse lookup zone and ages its records.
try {
    $server = @{}
    if ($%id%Computer%id%) { $server.ComputerName = $%id%Computer%id% }
    $%id%DNSZones%id% = @(Get-DnsServerZone @server -ErrorAction Stop | ForEach-Object {
        [PSCustomObject]@{ ZoneName = $_.ZoneName; ZoneType = $_.ZoneType; IsDsIntegrated = $_.IsDsIntegrated; IsReverseLookupZone = $_.IsReverseLookupZone; Aging = $_.Aging }
    })
    $msg = "The DNS server has " + $%id%DNSZones%id%.Count + " zones"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the zones of " + $%id%Computer%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
