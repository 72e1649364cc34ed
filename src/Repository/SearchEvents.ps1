# The entries of the event log LogName on Computer (Get-EventLog) whose message contains
# SearchFor, written after StartDate and before EndDate, from Source, with the event id EventId
# (0: any) and one of the comma-separated EventType types, the Count newest of them (0: all).
class EventItem {
    [int]$Index; [string]$Date; [string]$Time; [datetime]$TimeGenerated; [datetime]$TimeWritten
    [string]$EntryType; [string]$Source; [long]$InstanceID; [int]$EventID; [string]$Message; [string]$Category
    [int]$CategoryNumber; [string[]]$ReplacementStrings; [byte[]]$Data; [string]$MachineName
    EventItem($entry) {
        $this.Index = $entry.Index; $this.TimeGenerated = $entry.TimeGenerated; $this.TimeWritten = $entry.TimeWritten
        $this.Date = $entry.TimeGenerated.ToString('yyyy-MM-dd'); $this.Time = $entry.TimeGenerated.ToString('HH:mm:ss')
        $this.EntryType = [string]$entry.EntryType; $this.Source = $entry.Source; $this.InstanceID = $entry.InstanceId
        $this.EventID = $entry.EventID; $this.Message = $entry.Message; $this.Category = $entry.Category
        $this.CategoryNumber = $entry.CategoryNumber; $this.ReplacementStrings = $entry.ReplacementStrings
        $this.Data = $entry.Data; $this.MachineName = $entry.MachineName
    }
    [string] ToString() { return [string]$this.Index + ' ' + $this.EntryType + ' ' + $this.Source + ' ' + $this.EventID + ': ' + $this.Message }
}
try {
    $computer = $%id%Computer%id%
    if ([string]::IsNullOrEmpty($computer)) { $computer = '.' }
    $logName = $%id%LogName%id%
    $searchFor = $%id%SearchFor%id%
    $params = @{ ComputerName = $computer; LogName = $logName; Message = ('*' + $searchFor + '*'); ErrorAction = 'Stop' }
    $startDate = [datetime]$%id%StartDate%id%
    $endDate = [datetime]$%id%EndDate%id%
    if ($startDate -gt [datetime]::MinValue) { $params.After = $startDate }
    if ($endDate -gt [datetime]::MinValue) { $params.Before = $endDate }
    $source = $%id%Source%id%
    if (-not [string]::IsNullOrEmpty($source)) { $params.Source = $source }
    $eventId = [long][double]$%id%EventId%id%
    if ($eventId -gt 0) { $params.InstanceId = $eventId }
    $types = @(([string]$%id%EventType%id%).Split(',') | ForEach-Object { $_.Trim() } | Where-Object { $_ })
    if ($types.Count) { $params.EntryType = $types }
    $count = [int][double]$%id%Count%id%
    if ($count -gt 0) { $params.Newest = $count }
    try {
        $found = @(Get-EventLog @params)
    } catch {
        if ($_.FullyQualifiedErrorId -notlike 'GetEventLogNoEntriesFound*') { throw }
        $found = @()
    }
    $%id%Events%id% = @($found | ForEach-Object { [EventItem]::new($_) })
    $msg = "Found " + $found.Count + " events with " + $searchFor + " in the event log " + $logName
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not search the event log " + $%id%LogName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
