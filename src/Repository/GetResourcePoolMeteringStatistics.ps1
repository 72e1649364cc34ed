# The use of the resource pool ResourcePoolName of type ResourcePoolType since its metering began
# (Measure-VMResourcePool): processor in MHz, memory and disk allocation in MB. MeteringDuration is
# a date-time output: the duration added to 1/1/0001 (its time of day reads as the duration).
try {
    $name = $%id%ResourcePoolName%id%
    $report = Measure-VMResourcePool -Name $name -ResourcePoolType $%id%ResourcePoolType%id% -ErrorAction Stop | Select-Object -First 1
    $%id%MeteringDuration%id% = [datetime]::MinValue + $report.MeteringDuration
    $%id%AverageProcessorUsage%id% = [int]$report.AverageProcessorUsage
    $%id%AverageMemoryUsage%id% = [int]$report.AverageMemoryUsage
    $%id%MinimumMemoryUsage%id% = [int]$report.MinimumMemoryUsage
    $%id%MaximumMemoryUsage%id% = [int]$report.MaximumMemoryUsage
    $%id%TotalDiskAllocation%id% = [int]$report.TotalDiskAllocation
    $msg = "Measured the resource pool $name over " + $report.MeteringDuration
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not measure the resource pool " + $%id%ResourcePoolName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
