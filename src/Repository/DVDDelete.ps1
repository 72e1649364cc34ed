# Removes DVD drives from the virtual machine VMName, which must be off, through Virtual Machine
# Manager (Get-SCVirtualDVDDrive, Remove-SCVirtualDVDDrive): all of them when DeleteAll is True,
# else those on controller ControllerNumber and/or at location ControllerLocation.
try {
    $name = $%id%VMName%id%
    $vm = Get-SCVirtualMachine -Name $name -ErrorAction Stop | Select-Object -First 1
    if (-not $vm) { throw "Virtual Machine Manager has no virtual machine named $name" }
    $number = [string]$%id%ControllerNumber%id%
    $location = [string]$%id%ControllerLocation%id%
    $drives = @(Get-SCVirtualDVDDrive -VM $vm -ErrorAction Stop)
    if ($%id%DeleteAll%id% -ne 'True') {
        $drives = @($drives | Where-Object { ($number -eq '' -or $_.Bus -eq [int]$number) -and ($location -eq '' -or $_.LUN -eq [int]$location) })
    }
    if (-not $drives.Count) { throw "The virtual machine $name has no such DVD drive" }
    foreach ($drive in $drives) { Remove-SCVirtualDVDDrive -VirtualDVDDrive $drive -ErrorAction Stop }
    $msg = "Removed " + $drives.Count + " DVD drives from the virtual machine $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not remove the DVD drive of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
