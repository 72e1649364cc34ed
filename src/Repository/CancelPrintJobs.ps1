# Cancels every job in the queue of the printer PrinterName (Get-PrintJob, Remove-PrintJob: a
# cancelled job leaves the queue).
try {
    $printer = $%id%PrinterName%id%
    $jobs = @(Get-PrintJob -PrinterName $printer -ErrorAction Stop)
    foreach ($job in $jobs) { Remove-PrintJob -PrinterName $printer -ID $job.Id -ErrorAction Stop }
    $msg = "Cancelled " + $jobs.Count + " print jobs of $printer"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not cancel the print jobs of " + $%id%PrinterName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
