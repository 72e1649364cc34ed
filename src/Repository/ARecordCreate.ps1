# Creates the address (A) record Name (relative to the zone, or a name in it) with the address
# IPAddress in the zone Zone of this computer's DNS server (Add-DnsServerResourceRecordA).
try {
    $zone = ([string]$%id%Zone%id%).Trim().TrimEnd('.')
    $name = ([string]$%id%Name%id%).Trim().TrimEnd('.')
    if ($name -eq $zone) { $name = '@' } elseif ($name.EndsWith(".$zone", [StringComparison]::OrdinalIgnoreCase)) { $name = $name.Substring(0, $name.Length - $zone.Length - 1) }
    Add-DnsServerResourceRecordA -ZoneName $zone -Name $name -IPv4Address $%id%IPAddress%id% -ErrorAction Stop
    $msg = "Created the A record $name " + $%id%IPAddress%id% + " in the zone $zone"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not create the A record " + $%id%Name%id% + " in the zone " + $%id%Zone%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
