# Audits the event logs by the rules of AuditRules (a WindowsAuditRuleSet in XML): for each rule,
# the entries of its LogFile (Get-EventLog) written after the policy's last run and before
# StartDate, from its Source (any when empty), of its Level types (any when none) and with an
# event id in IncludeEvents (any when empty) and not in ExcludeEvents, as AuditTemplateHelper
# reads those lists ("1,3-5"). Events: the entries; GVEvents: one event record per entry.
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
class GVEventItem {
    [string]$Name; [string]$Date; [string]$Description; [string]$Details; [string]$Severity; [string]$Source; [string]$Category
    [string] ToString() { return $this.Severity + ' ' + $this.Name + ' - ' + $this.Details }
}
try {
    $ruleSet = [PolicyExecutor.WindowsAuditRuleSet]::FromXml($%id%AuditRules%id%)
    if ($null -eq $ruleSet) { throw 'The audit rules could not be read' }
    $until = [datetime]$%id%StartDate%id%
    $since = [datetime]::MinValue
    $lastRun = [string]$%id%LastRun%id%
    $parsed = [datetime]::MinValue
    if ([datetime]::TryParse($lastRun, [System.Globalization.CultureInfo]::GetCultureInfo('en-US'), [System.Globalization.DateTimeStyles]::None, [ref]$parsed)) { $since = $parsed }
    $levels = 'Information', 'Warning', 'Error', 'SuccessAudit', 'FailureAudit'
    $entries = @()
    $records = @()
    foreach ($rule in @($ruleSet.Rules)) {
        $params = @{ LogName = $rule.LogFile; Before = $until; ErrorAction = 'Stop' }
        if ($since -gt [datetime]::MinValue) { $params.After = $since }
        if (-not [string]::IsNullOrEmpty($rule.Source)) { $params.Source = $rule.Source }
        $types = @($levels | Where-Object { $rule.Level.HasFlag([PolicyExecutor.WindowsAuditRuleLevel]$_) })
        if ($types.Count) { $params.EntryType = $types }
        $ids = [PolicyExecutor.AuditTemplateHelper]::CalculateIds($rule.IncludeEvents, $rule.ExcludeEvents)
        $include = @($ids.IncludeIds | ForEach-Object { [long]$_ })
        $exclude = @($ids.ExcludeIds | ForEach-Object { [long]$_ })
        if ($include.Count) { $params.InstanceId = $include }
        try {
            $found = @(Get-EventLog @params)
        } catch {
            if ($_.FullyQualifiedErrorId -notlike 'GetEventLogNoEntriesFound*') { throw }
            $found = @()
        }
        $found = @($found | Where-Object { $exclude -notcontains $_.InstanceId })
        foreach ($entry in $found) {
            $name = $rule.Description
            if ([string]::IsNullOrEmpty($name)) { $name = $rule.LogFile + ' event ' + $entry.EventID }
            $records += [GVEventItem]@{
                Name        = $name
                Date        = $entry.TimeGenerated.ToUniversalTime().ToString('yyyy-MM-dd HH:mm:ss')
                Description = $ruleSet.Description
                Details     = 'Event ' + $entry.EventID + ' from ' + $entry.Source + ' in ' + $rule.LogFile + ': ' + $entry.Message
                Severity    = [string]$entry.EntryType
                Source      = $entry.MachineName
                Category    = 'Audit'
            }
        }
        $entries += $found
    }
    $%id%Events%id% = @($entries | ForEach-Object { [EventItem]::new($_) })
    $%id%GVEvents%id% = $records
    $msg = "The audit rules " + $ruleSet.Name + " found " + $entries.Count + " events"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $err = $_.Exception
    if ($err.InnerException) { $err = $err.InnerException }
    $msg = "Could not audit the event logs: " + $err.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
