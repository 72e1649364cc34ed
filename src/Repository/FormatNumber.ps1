# Formats Number with the .NET number format Format in the culture CultureName.
try {
    $culture = [System.Globalization.CultureInfo]::InvariantCulture
    if (-not [string]::IsNullOrEmpty($%id%CultureName%id%)) { $culture = [System.Globalization.CultureInfo]::GetCultureInfo($%id%CultureName%id%) }
    $%id%FormattedNumber%id% = ([double]$%id%Number%id%).ToString([string]$%id%Format%id%, $culture)
    $msg = "Formatted the number as " + $%id%FormattedNumber%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not format the number " + $%id%Number%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
