# Prints the test page of the printer PrinterName (printui /k).
try {
    $printer = Get-Printer -Name $%id%PrinterName%id% -ErrorAction Stop
    $out = @(printui /k /q /n $printer.Name 2>&1 | ForEach-Object { [string]$_ })
    if ($LASTEXITCODE -ne 0) { throw ($out -join ' ').Trim() }
    $msg = "Printed the test page of " + $printer.Name
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not print the test page of " + $%id%PrinterName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
