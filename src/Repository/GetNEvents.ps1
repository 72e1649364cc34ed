# The Count newest entries of the event log LogName on Computer (Get-EventLog -Newest); all of
# them when Count is empty.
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
    $params = @{ ComputerName = $computer; LogName = $logName; ErrorAction = 'Stop' }
    $count = [string]$%id%Count%id%
    if ($count.Trim() -ne '' -and [int]$count -gt 0) { $params.Newest = [int]$count }
    $found = @(Get-EventLog @params)
    $%id%Events%id% = @($found | ForEach-Object { [EventItem]::new($_) })
    $msg = "Read the " + $found.Count + " newest events of the event log " + $logName
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not read the event log " + $%id%LogName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
