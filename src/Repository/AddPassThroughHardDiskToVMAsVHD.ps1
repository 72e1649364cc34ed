# Passes the host's disk number Disknumber through to the virtual machine VMName
# (Add-VMHardDiskDrive -DiskNumber): on its ControllerType controller ControllerNumber at
# ControllerLocation (the first free ones when empty), counted in the VHD resource pool
# ResourcePoolName when given.
try {
    $name = $%id%VMName%id%
    $params = @{ VMName = $name; ControllerType = $%id%ControllerType%id%; DiskNumber = [uint32]$%id%Disknumber%id%; ErrorAction = 'Stop' }
    $number = [string]$%id%ControllerNumber%id%
    if ($number -ne '') { $params.ControllerNumber = [int][double]$number }
    $location = [string]$%id%ControllerLocation%id%
    if ($location -ne '') { $params.ControllerLocation = [int][double]$location }
    $pool = $%id%ResourcePoolName%id%
    if (-not [string]::IsNullOrEmpty($pool)) { $params.ResourcePoolName = $pool }
    Add-VMHardDiskDrive @params
    $msg = "Passed the host's disk " + $params.DiskNumber + " through to the virtual machine $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not pass the host's disk " + $%id%Disknumber%id% + " through to the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
