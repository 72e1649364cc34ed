# The processors of this computer: Win32_Processor (Get-CimInstance); clock speeds in MHz, cache
# sizes in KB.
class ProcessorItem {
    [string]$Name; [string]$Manufacturer; [string]$DeviceID; [string]$Description; $Family; $CurrentClockSpeed; $MaxClockSpeed
    $L2CacheSize; $L3CacheSize; $NumberOfCores; $NumberOfLogicalProcessors; [string]$SocketDesignation; $UpgradeMethod
    [string] ToString() { return $this.DeviceID + ' ' + $this.Name + ' (' + $this.NumberOfCores + ' cores, ' + $this.NumberOfLogicalProcessors + ' logical)' }
}
try {
    $processors = @(Get-CimInstance -ClassName Win32_Processor -ErrorAction Stop | ForEach-Object {
        [ProcessorItem]@{ Name = $_.Name; Manufacturer = $_.Manufacturer; DeviceID = $_.DeviceID; Description = $_.Description; Family = $_.Family
                          CurrentClockSpeed = $_.CurrentClockSpeed; MaxClockSpeed = $_.MaxClockSpeed; L2CacheSize = $_.L2CacheSize; L3CacheSize = $_.L3CacheSize
                          NumberOfCores = $_.NumberOfCores; NumberOfLogicalProcessors = $_.NumberOfLogicalProcessors
                          SocketDesignation = $_.SocketDesignation; UpgradeMethod = $_.UpgradeMethod }
    })
    $%id%ProcessorInfo%id% = $processors
    $msg = 'Processors: ' + ($processors -join ', ')
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not read the processors: ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
