# Deletes the mail exchanger (MX) record of the name Domain that names the mail server
# MailExchanger, from the zone of this computer's DNS server that holds the name
# (Remove-DnsServerResourceRecord).
try {
    $fqdn = ([string]$%id%Domain%id%).Trim().TrimEnd('.')
    $zone = Get-DnsServerZone -ErrorAction Stop | Where-Object { $fqdn -eq $_.ZoneName -or $fqdn.EndsWith('.' + $_.ZoneName, [StringComparison]::OrdinalIgnoreCase) } |
        Sort-Object -Property { $_.ZoneName.Length } -Descending | Select-Object -First 1
    if (-not $zone) { throw "No zone of this DNS server holds $fqdn" }
    $name = if ($fqdn -eq $zone.ZoneName) { '@' } else { $fqdn.Substring(0, $fqdn.Length - $zone.ZoneName.Length - 1) }
    Remove-DnsServerResourceRecord -ZoneName $zone.ZoneName -RRType MX -Name $name -RecordData $%id%MailExchanger%id% -Force -ErrorAction Stop
    $msg = "Deleted the MX record $name " + $%id%MailExchanger%id% + " from the zone " + $zone.ZoneName
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not delete the MX record " + $%id%Domain%id% + " " + $%id%MailExchanger%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
