# The print queue of each printer of this computer (Get-Printer, Get-PrintJob). Each item: Name,
# PrinterStatus, Jobs (the jobs in the queue), Pages (their pages), Size (their bytes).
class PrintQueueItem {
    [string]$Name; [string]$PrinterStatus; [int]$Jobs; [int]$Pages; [long]$Size
    [string] ToString() { return $this.Name + ': ' + $this.Jobs + ' jobs, ' + $this.Pages + ' pages, ' + $this.Size + ' bytes' }
}
try {
    $%id%PrintQueueData%id% = @(Get-Printer -ErrorAction Stop | ForEach-Object {
        $jobs = @(Get-PrintJob -PrinterName $_.Name -ErrorAction Stop)
        [PrintQueueItem]@{ Name = $_.Name; PrinterStatus = [string]$_.PrinterStatus; Jobs = $jobs.Count
            Pages = ($jobs | Measure-Object -Property TotalPages -Sum).Sum; Size = ($jobs | Measure-Object -Property Size -Sum).Sum }
    })
    $msg = "Read the print queues of " + @($%id%PrintQueueData%id%).Count + " printers"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not read the print queues: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
