# Connects the COM port ComPortID (1 or 2; "COM 1" also) of the virtual machine VMName to the named
# pipe Path, or disconnects it when Path is empty (Set-VMComPort).
try {
    $name = $%id%VMName%id%
    $number = [int]([string]$%id%ComPortID%id% -replace '\D', '')
    $path = [string]$%id%Path%id%
    Set-VMComPort -VMName $name -Number $number -Path $path -ErrorAction Stop
    $msg = "Set the COM port $number of the virtual machine $name to '$path'"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not change the COM port " + $%id%ComPortID%id% + " of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
