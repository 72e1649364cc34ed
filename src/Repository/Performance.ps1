# Checks the counters of PerformanceRules (a WindowsPerformanceTemplateSet in XML, the set the
# server sends): each template's Counter is read once (Get-Counter), and each value above its
# ThresholdGreaterThan or below its ThresholdLessThan gives an event of its EventSeverity.
# Events: every value read; GVEvents: one event record per threshold crossed.
class CounterReading {
    [string]$Path; [string]$InstanceName; [double]$Value; [datetime]$Timestamp
    [string] ToString() { return $this.Path + ' = ' + $this.Value }
}
class PerformanceEvent {
    [string]$Name; [string]$Severity; [string]$Source; [string]$Category; [string]$Date; [double]$FoundValue
    [string]$LessThanValue; [string]$GreaterThanValue; [string]$Perfmon
    [string] ToString() { return $this.Severity + ' ' + $this.Name + ' - ' + $this.Perfmon + ' = ' + $this.FoundValue }
}
try {
    $templateSet = [PolicyExecutor.WindowsPerformanceTemplateSet]::FromXml($%id%PerformanceRules%id%)
    if ($null -eq $templateSet) { throw 'The performance rules could not be read' }
    $readings = @()
    $records = @()
    foreach ($template in @($templateSet.Templates)) {
        foreach ($sample in (Get-Counter -Counter $template.Counter -MaxSamples 1 -ErrorAction Stop).CounterSamples) {
            $value = [math]::Round($sample.CookedValue, 2)
            $readings += [CounterReading]@{ Path = $sample.Path; InstanceName = $sample.InstanceName; Value = $value; Timestamp = $sample.Timestamp }
            $above = $null -ne $template.ThresholdGreaterThan -and $value -gt $template.ThresholdGreaterThan
            $below = $null -ne $template.ThresholdLessThan -and $value -lt $template.ThresholdLessThan
            if (-not ($above -or $below)) { continue }
            $records += [PerformanceEvent]@{
                Name = $(if ($template.Description) { $template.Description } else { $template.Counter })
                Severity = [string]$template.EventSeverity; Source = [Environment]::MachineName; Category = 'Performance'
                Date = [datetime]::UtcNow.ToString('yyyy-MM-dd HH:mm:ss'); FoundValue = $value
                LessThanValue = [string]$template.ThresholdLessThan; GreaterThanValue = [string]$template.ThresholdGreaterThan; Perfmon = $sample.Path
            }
        }
    }
    $%id%Events%id% = $readings
    $%id%GVEvents%id% = $records
    $msg = 'The performance rules ' + $templateSet.Name + ' read ' + $readings.Count + ' values, ' + $records.Count + ' past a threshold'
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $err = $_.Exception
    if ($err.InnerException) { $err = $err.InnerException }
    $msg = 'Could not check the performance rules: ' + $err.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
