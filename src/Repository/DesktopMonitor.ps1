# The monitors of this computer: Win32_DesktopMonitor (Get-CimInstance).
class MonitorItem {
    [string]$MonitorManufacturer; [string]$MonitorType; $PixelsPerXLogicalInch; $PixelsPerYLogicalInch; $ScreenHeight; $ScreenWidth; [string]$Status
    [string] ToString() { return ($this.MonitorManufacturer + ' ' + $this.MonitorType + ' ' + $this.ScreenWidth + 'x' + $this.ScreenHeight).Trim() }
}
try {
    $monitors = @(Get-CimInstance -ClassName Win32_DesktopMonitor -ErrorAction Stop | ForEach-Object {
        [MonitorItem]@{ MonitorManufacturer = $_.MonitorManufacturer; MonitorType = $_.MonitorType; PixelsPerXLogicalInch = $_.PixelsPerXLogicalInch
                        PixelsPerYLogicalInch = $_.PixelsPerYLogicalInch; ScreenHeight = $_.ScreenHeight; ScreenWidth = $_.ScreenWidth; Status = $_.Status }
    })
    $%id%DesktopMonitorInfo%id% = $monitors
    $msg = 'Found ' + $monitors.Count + ' monitors'
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not read the monitors: ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
