# The batteries of this computer: Win32_Battery (Get-CimInstance); none on a computer without one.
class BatteryItem {
    [string]$Name; [string]$Caption; [string]$Description; $EstimatedChargeRemaining; $EstimatedRunTime; $BatteryStatus
    [string] ToString() { return $this.Name + ' ' + $this.EstimatedChargeRemaining + '%' }
}
try {
    $batteries = @(Get-CimInstance -ClassName Win32_Battery -ErrorAction Stop | ForEach-Object {
        [BatteryItem]@{ Name = $_.Name; Caption = $_.Caption; Description = $_.Description; EstimatedChargeRemaining = $_.EstimatedChargeRemaining
                        EstimatedRunTime = $_.EstimatedRunTime; BatteryStatus = $_.BatteryStatus }
    })
    $%id%BatteryInfo%id% = $batteries
    $msg = 'Found ' + $batteries.Count + ' batteries'
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not read the batteries: ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
