# Sets the minimum (MinMemory) and/or maximum (MaxMemory) memory of the virtual machine VMName, in
# MB (Set-VMMemory).
try {
    $name = $%id%VMName%id%
    $params = @{ VMName = $name; ErrorAction = 'Stop' }
    $min = [string]$%id%MinMemory%id%
    if ($min -ne '') { $params.MinimumBytes = [long][double]$min * 1MB }
    $max = [string]$%id%MaxMemory%id%
    if ($max -ne '') { $params.MaximumBytes = [long][double]$max * 1MB }
    Set-VMMemory @params
    $msg = "Set the memory limits of the virtual machine $name to $min - $max MB"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not set the memory of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
