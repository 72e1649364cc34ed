# The time zone of this computer (Get-TimeZone): its id, e.g. "Eastern Standard Time" on Windows.
try {
    $zone = Get-TimeZone -ErrorAction Stop
    $%id%Timezone%id% = $zone.Id
    $msg = 'The time zone is ' + $zone.Id + ', ' + $zone.DisplayName
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not read the time zone: ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
