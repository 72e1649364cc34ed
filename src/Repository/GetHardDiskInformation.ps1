# The hard drives of the virtual machine VMName (Get-VMHardDiskDrive), only those of controller type
# ControllerType, controller ControllerNumber and/or at ControllerLocation when given, and their number.
try {
    $name = $%id%VMName%id%
    $params = @{ VMName = $name; ErrorAction = 'Stop' }
    $type = $%id%ControllerType%id%
    if (-not [string]::IsNullOrEmpty($type)) { $params.ControllerType = $type }
    $number = [string]$%id%ControllerNumber%id%
    if ($number -ne '') { $params.ControllerNumber = [int][double]$number }
    $location = [string]$%id%ControllerLocation%id%
    if ($location -ne '') { $params.ControllerLocation = [int][double]$location }
    $drives = @(Get-VMHardDiskDrive @params)
    $%id%VMHDD%id% = $drives
    $%id%VMHDDROWCOUNT%id% = $drives.Count
    $msg = "Found " + $drives.Count + " hard drives of the virtual machine $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the hard drives of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
