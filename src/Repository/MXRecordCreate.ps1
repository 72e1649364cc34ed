# Creates a mail exchanger (MX) record on the DNS server DNSServer: in the zone Container, for the
# owner name Owner (relative to the zone or a name in it; the zone itself when equal), naming the
# mail server MailExchanger with the preference Preference (Add-DnsServerResourceRecordMX).
try {
    $zone = ([string]$%id%Container%id%).Trim().TrimEnd('.')
    $owner = ([string]$%id%Owner%id%).Trim().TrimEnd('.')
    if ($owner -eq $zone -or $owner -eq '') { $owner = '@' } elseif ($owner.EndsWith(".$zone", [StringComparison]::OrdinalIgnoreCase)) { $owner = $owner.Substring(0, $owner.Length - $zone.Length - 1) }
    Add-DnsServerResourceRecordMX -ComputerName $%id%DNSServer%id% -ZoneName $zone -Name $owner -MailExchange $%id%MailExchanger%id% `
        -Preference ([uint16]$%id%Preference%id%) -ErrorAction Stop
    $msg = "Created the MX record $owner " + $%id%Preference%id% + " " + $%id%MailExchanger%id% + " in the zone $zone"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not create the MX record " + $%id%Owner%id% + " in the zone " + $%id%Container%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
