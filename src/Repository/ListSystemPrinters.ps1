# Lists the printers of this computer (Get-Printer). Each item: Name, Type (Local, or Connection
# for a shared printer of a print server), DriverName, PortName, Shared, ShareName, PrinterStatus,
# JobCount.
class PrinterItem {
    [string]$Name; [string]$Type; [string]$DriverName; [string]$PortName; [bool]$Shared; [string]$ShareName
    [string]$PrinterStatus; [int]$JobCount
    [string] ToString() { return $this.Name }
}
try {
    $found = @(Get-Printer -ErrorAction Stop)
    $%id%AvailablePrinterList%id% = @($found | ForEach-Object {
        [PrinterItem]@{ Name = $_.Name; Type = [string]$_.Type; DriverName = $_.DriverName; PortName = $_.PortName; Shared = $_.Shared
            ShareName = $_.ShareName; PrinterStatus = [string]$_.PrinterStatus; JobCount = $_.JobCount }
    })
    $msg = "Found " + $found.Count + " printers"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the printers: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
