# Attaches the virtual hard disk file FILEPATH to the virtual machine VMName (Add-VMHardDiskDrive):
# on its ControllerType controller ControllerNumber at ControllerLocation (the first free ones when
# empty), counted in the VHD resource pool ResourcePoolName when given.
try {
    $name = $%id%VMName%id%
    $path = $%id%FILEPATH%id%
    $params = @{ VMName = $name; ControllerType = $%id%ControllerType%id%; Path = $path; ErrorAction = 'Stop' }
    $number = [string]$%id%ControllerNumber%id%
    if ($number -ne '') { $params.ControllerNumber = [int][double]$number }
    $location = [string]$%id%ControllerLocation%id%
    if ($location -ne '') { $params.ControllerLocation = [int][double]$location }
    $pool = $%id%ResourcePoolName%id%
    if (-not [string]::IsNullOrEmpty($pool)) { $params.ResourcePoolName = $pool }
    Add-VMHardDiskDrive @params
    $msg = "Attached the virtual hard disk $path to the virtual machine $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not attach the virtual hard disk " + $%id%FILEPATH%id% + " to the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
