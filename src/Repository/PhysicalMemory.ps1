# The memory devices of this computer: Win32_PhysicalMemory (Get-CimInstance); Capacity in bytes.
class MemoryItem {
    [string]$Description; [string]$BankLabel; $Capacity; $FormFactor; $TypeDetail; [string]$Status; $DataWidth
    [string] ToString() { return ($this.BankLabel + ' ' + $this.Capacity).Trim() }
}
try {
    $memory = @(Get-CimInstance -ClassName Win32_PhysicalMemory -ErrorAction Stop | ForEach-Object {
        [MemoryItem]@{ Description = $_.Description; BankLabel = $_.BankLabel; Capacity = $_.Capacity; FormFactor = $_.FormFactor
                       TypeDetail = $_.TypeDetail; Status = $_.Status; DataWidth = $_.DataWidth }
    })
    $%id%PhysicalMemoryInfo%id% = $memory
    $msg = 'Found ' + $memory.Count + ' memory devices, ' + ($memory | Measure-Object -Property Capacity -Sum).Sum + ' bytes'
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not read the physical memory: ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
