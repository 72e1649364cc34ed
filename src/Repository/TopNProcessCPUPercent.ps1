# Samples the per-process counter in PerfCntr (the localized "\Process(*)\% Processor Time" path
# the activity builds) on Computer and returns the Count processes with the highest average.
class ProcessValue {
    [string]$Name; [double]$Value
    [string] ToString() { return $this.Name + '=' + $this.Value }
}
try {
    $samples = Get-Counter -ComputerName $%id%Computer%id% -Counter $%id%PerfCntr%id% -SampleInterval ([int]$%id%SampleInterval%id%) -MaxSamples ([int]$%id%MaxSample%id%) -ErrorAction Stop
    $top = $samples.CounterSamples | Where-Object { $_.InstanceName -ne '_total' -and $_.InstanceName -ne 'idle' } |
        Group-Object InstanceName | ForEach-Object {
            [ProcessValue]@{ Name = $_.Name; Value = [math]::Round(($_.Group | Measure-Object CookedValue -Average).Average, 2) }
        } | Sort-Object Value -Descending | Select-Object -First ([int][double]$%id%Count%id%)
    $%id%Counter%id% = @($top)
    $msg = 'Top processes by ' + $%id%PerfCntr%id% + ': ' + (@($top) -join ', ')
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not sample ' + $%id%PerfCntr%id% + ' on ' + $%id%Computer%id% + ': ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
