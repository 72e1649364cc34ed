# Samples the performance counter PerfCntr (e.g. \Processor(_Total)\% Processor Time) on Computer
# MaxSample times, SampleInterval seconds apart (Get-Counter). Counter: one reading per sample and
# counter instance.
class CounterReading {
    [string]$Path; [string]$InstanceName; [double]$Value; [datetime]$Timestamp
    [string] ToString() { return $this.Path + ' = ' + $this.Value }
}
try {
    $params = @{ Counter = $%id%PerfCntr%id%; SampleInterval = [int][double]$%id%SampleInterval%id%; MaxSamples = [int][double]$%id%MaxSample%id%; ErrorAction = 'Stop' }
    $computer = $%id%Computer%id%
    if (-not ([string]::IsNullOrEmpty($computer) -or $computer -eq '.')) { $params.ComputerName = $computer }
    $readings = @(foreach ($set in Get-Counter @params) {
        foreach ($sample in $set.CounterSamples) {
            [CounterReading]@{ Path = $sample.Path; InstanceName = $sample.InstanceName; Value = [math]::Round($sample.CookedValue, 2); Timestamp = $set.Timestamp }
        }
    })
    $%id%Counter%id% = $readings
    $msg = 'Read ' + $readings.Count + ' values of ' + $%id%PerfCntr%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not read the counter ' + $%id%PerfCntr%id% + ' on ' + $%id%Computer%id% + ': ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
