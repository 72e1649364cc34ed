# The performance counter sets of this computer whose name matches Filter (wildcards; all when
# empty), with their counter paths (Get-Counter -ListSet).
class CounterSetItem {
    [string]$CounterSetName; [string]$CounterSetType; [string]$Description; [string[]]$Counters
    [string] ToString() { return $this.CounterSetName }
}
try {
    $filter = [string]$%id%Filter%id%
    if ($filter.Trim() -eq '') { $filter = '*' }
    $sets = @(Get-Counter -ListSet $filter -ErrorAction Stop | Sort-Object CounterSetName | ForEach-Object {
        [CounterSetItem]@{ CounterSetName = $_.CounterSetName; CounterSetType = [string]$_.CounterSetType; Description = $_.Description; Counters = @($_.Paths) }
    })
    $%id%CounterList%id% = $sets
    $msg = 'Found ' + $sets.Count + ' counter sets matching ' + $filter
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not list the counter sets matching ' + $%id%Filter%id% + ': ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
