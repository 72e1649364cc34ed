# Adds to this computer the printer drivers of the print server PrinterServer that it does not have
# yet (Get-PrinterDriver of the server, Add-PrinterDriver here).
try {
    $server = $%id%PrinterServer%id%
    $have = @(Get-PrinterDriver -ErrorAction Stop | ForEach-Object { $_.Name })
    $added = @(foreach ($driver in @(Get-PrinterDriver -ComputerName $server -ErrorAction Stop)) {
        if ($have -notcontains $driver.Name) {
            Add-PrinterDriver -Name $driver.Name -ErrorAction Stop
            $driver.Name
        }
    })
    $msg = "Added " + $added.Count + " printer drivers of $server" + $(if ($added.Count) { ': ' + ($added -join ', ') } else { '' })
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not add the printer drivers of " + $%id%PrinterServer%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
