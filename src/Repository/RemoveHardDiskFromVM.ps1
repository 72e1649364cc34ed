# Removes the hard drive at ControllerType controller ControllerNumber, location ControllerLocation
# from the virtual machine VMName (Remove-VMHardDiskDrive); the disk file stays.
try {
    $name = $%id%VMName%id%
    $type = $%id%ControllerType%id%
    $number = [int][double]$%id%ControllerNumber%id%
    $location = [int][double]$%id%ControllerLocation%id%
    Remove-VMHardDiskDrive -VMName $name -ControllerType $type -ControllerNumber $number -ControllerLocation $location -ErrorAction Stop
    $msg = "Removed the hard drive $type $number`:$location from the virtual machine $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not remove the hard drive from the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
