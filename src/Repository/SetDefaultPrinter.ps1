# Makes the printer PrinterName the default printer of the user the step runs as (printui /y).
try {
    $printer = Get-Printer -Name $%id%PrinterName%id% -ErrorAction Stop
    $out = @(printui /y /q /n $printer.Name 2>&1 | ForEach-Object { [string]$_ })
    if ($LASTEXITCODE -ne 0) { throw ($out -join ' ').Trim() }
    $msg = "Made " + $printer.Name + " the default printer"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not make " + $%id%PrinterName%id% + " the default printer: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
