# Changes the hard drive of the virtual machine VMName at ControllerType controller
# ControllerNumber, location ControllerLocation (Set-VMHardDiskDrive): moves it to
# TOControllerType TOControllerNumber:TOControllerLocation, gives it the disk file FILEPATH or the
# host's disk Disknumber, or counts it in the VHD resource pool ResourcePoolName; only what is given.
try {
    $name = $%id%VMName%id%
    $params = @{ VMName = $name; ErrorAction = 'Stop' }
    $texts = [ordered]@{ ControllerType = $%id%ControllerType%id%; ToControllerType = $%id%TOControllerType%id%; Path = $%id%FILEPATH%id%
        ResourcePoolName = $%id%ResourcePoolName%id% }
    foreach ($key in $texts.Keys) { if (-not [string]::IsNullOrEmpty($texts[$key])) { $params[$key] = $texts[$key] } }
    $numbers = [ordered]@{ ControllerNumber = $%id%ControllerNumber%id%; ControllerLocation = $%id%ControllerLocation%id%
        ToControllerNumber = $%id%TOControllerNumber%id%; ToControllerLocation = $%id%TOControllerLocation%id%; DiskNumber = $%id%Disknumber%id% }
    foreach ($key in $numbers.Keys) { if ([string]$numbers[$key] -ne '') { $params[$key] = [int][double]$numbers[$key] } }
    Set-VMHardDiskDrive @params
    $msg = "Changed the hard drive " + $params.ControllerType + " " + $params.ControllerNumber + ":" + $params.ControllerLocation + " of the virtual machine $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not change the hard drive of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
