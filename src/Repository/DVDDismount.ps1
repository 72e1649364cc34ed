# Ejects the media from DVD drives of the virtual machine VMName (Set-VMDvdDrive -Path $null): from
# all of them when DismountAll is True, else from those on controller ControllerNumber and/or at
# location ControllerLocation.
try {
    $name = $%id%VMName%id%
    $number = [string]$%id%ControllerNumber%id%
    $location = [string]$%id%ControllerLocation%id%
    $params = @{ VMName = $name; ErrorAction = 'Stop' }
    if ($%id%DismountAll%id% -ne 'True') {
        if ($number -ne '') { $params.ControllerNumber = [int]$number }
        if ($location -ne '') { $params.ControllerLocation = [int]$location }
    }
    $drives = @(Get-VMDvdDrive @params)
    if (-not $drives.Count) { throw "The virtual machine $name has no such DVD drive" }
    foreach ($drive in $drives) {
        Set-VMDvdDrive -VMName $name -ControllerNumber $drive.ControllerNumber -ControllerLocation $drive.ControllerLocation -Path $null -ErrorAction Stop
    }
    $msg = "Ejected the media of " + $drives.Count + " DVD drives of the virtual machine $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not dismount the DVD drive of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
