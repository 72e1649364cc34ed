# Date arithmetic. With Days, adds Date1_Number days to Date0 (or subtracts them); otherwise
# subtracts Date1 from Date0. With Now, the current time stands for Date0. Output "Date" returns
# the resulting date as DateResult; Days, Hours, Minutes or Seconds return the difference of the
# two dates in that unit as NumberResult.
function ConvertTo-PolicyDate($value) {
    if ($value -is [datetime]) { return $value }
    return [datetime]::Parse([string]$value, [System.Globalization.CultureInfo]::GetCultureInfo('en-US'))
}
try {
    if ($%id%Now%id% -eq 'True') { $date0 = Get-Date } else { $date0 = ConvertTo-PolicyDate $%id%Date0%id% }
    $op = ([string]$%id%Operation%id%).Trim().ToLowerInvariant()
    $output = ([string]$%id%Output%id%).Trim()
    if ($op -ne 'add' -and $op -ne '+' -and $op -ne 'subtract' -and $op -ne '-') { throw "Unknown operation '$op'." }
    $adding = $op -eq 'add' -or $op -eq '+'
    if ($%id%Days%id% -eq 'True') {
        $days = [double]$%id%Date1_Number%id%
        if (-not $adding) { $days = -$days }
        $result = $date0.AddDays($days)
    } else {
        if ($adding) { throw "Two dates cannot be added; subtract them or add a number of days." }
        $result = $date0 - (ConvertTo-PolicyDate $%id%Date1%id%)
    }
    if ($output -eq 'Date') {
        if ($result -isnot [datetime]) { throw "The difference of two dates is not a date; choose Days, Hours, Minutes or Seconds." }
        $%id%DateResult%id% = $result
    } elseif ($output -eq 'Days' -or $output -eq 'Hours' -or $output -eq 'Minutes' -or $output -eq 'Seconds') {
        if ($result -isnot [timespan]) { throw "Adding days gives a date; choose the Date output." }
        $%id%NumberResult%id% = $result.('Total' + $output)
    } else {
        throw "Unknown output '$output'."
    }
    $msg = "Date arithmetic gave $result"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not compute the date: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
