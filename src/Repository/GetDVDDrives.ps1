# The DVD drives of the virtual machine VMName (Get-VMDvdDrive), only those on controller
# ControllerNumber and/or at location ControllerLocation when given.
try {
    $name = $%id%VMName%id%
    $number = [string]$%id%ControllerNumber%id%
    $location = [string]$%id%ControllerLocation%id%
    $params = @{ VMName = $name; ErrorAction = 'Stop' }
    if ($number -ne '') { $params.ControllerNumber = [int]$number }
    if ($location -ne '') { $params.ControllerLocation = [int]$location }
    $drives = @(Get-VMDvdDrive @params)
    $%id%DVDList%id% = $drives
    $msg = "Found " + $drives.Count + " DVD drives of the virtual machine $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the DVD drives of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
