# Deletes every job from the queue of the printer PrinterName (Get-PrintJob, Remove-PrintJob).
try {
    $printer = $%id%PrinterName%id%
    $jobs = @(Get-PrintJob -PrinterName $printer -ErrorAction Stop)
    foreach ($job in $jobs) { Remove-PrintJob -PrinterName $printer -ID $job.Id -ErrorAction Stop }
    $msg = "Deleted " + $jobs.Count + " print jobs of $printer"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not delete the print jobs of " + $%id%PrinterName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
