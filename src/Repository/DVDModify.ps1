# Changes the DVD drive at ControllerNumber:ControllerLocation of the virtual machine VMName
# (Set-VMDvdDrive): it loads the ISO image DiskISOPath when given, and moves the drive to
# NewControllerNumber:NewControllerLocation when either is given (the VM must then be off).
try {
    $name = $%id%VMName%id%
    $params = @{ VMName = $name; ControllerNumber = [int]$%id%ControllerNumber%id%; ControllerLocation = [int]$%id%ControllerLocation%id%; ErrorAction = 'Stop' }
    $iso = [string]$%id%DiskISOPath%id%
    if ($iso -ne '') { $params.Path = $iso }
    $newNumber = [string]$%id%NewControllerNumber%id%
    $newLocation = [string]$%id%NewControllerLocation%id%
    if ($newNumber -ne '') { $params.ToControllerNumber = [int]$newNumber }
    if ($newLocation -ne '') { $params.ToControllerLocation = [int]$newLocation }
    Set-VMDvdDrive @params
    $msg = "Changed the DVD drive at " + $params.ControllerNumber + ":" + $params.ControllerLocation + " of the virtual machine $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not change the DVD drive of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
