# Formats Date with the .NET date format Format, after converting it to UTC when UTC is True.
try {
    $date = $%id%Date%id%
    if ($date -isnot [datetime]) { $date = [datetime]::Parse([string]$date, [System.Globalization.CultureInfo]::GetCultureInfo('en-US')) }
    if ($%id%UTC%id% -eq 'True') { $date = $date.ToUniversalTime() }
    $%id%FormattedDate%id% = $date.ToString([string]$%id%Format%id%, [System.Globalization.CultureInfo]::InvariantCulture)
    $msg = "Formatted the date as " + $%id%FormattedDate%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not format the date " + $%id%Date%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
