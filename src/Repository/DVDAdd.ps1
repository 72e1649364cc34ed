# Adds a DVD drive to the virtual machine VMName, which must be off, through Virtual Machine Manager
# (New-SCVirtualDVDDrive): on IDE controller ControllerNumber (1 when empty) at ControllerLocation
# (the first free one when empty), loaded with the library ISO image DiskISOPath (its path or
# name; Get-SCISO, Set-SCVirtualDVDDrive) when given.
try {
    $name = $%id%VMName%id%
    $vm = Get-SCVirtualMachine -Name $name -ErrorAction Stop | Select-Object -First 1
    if (-not $vm) { throw "Virtual Machine Manager has no virtual machine named $name" }
    $number = [string]$%id%ControllerNumber%id%
    $location = [string]$%id%ControllerLocation%id%
    $bus = if ($number -ne '') { [int]$number } else { 1 }
    if ($location -ne '') {
        $lun = [int]$location
    } else {
        $used = @(Get-SCVirtualDVDDrive -VM $vm -ErrorAction Stop | Where-Object { $_.Bus -eq $bus } | ForEach-Object { $_.LUN })
        $lun = @(0, 1 | Where-Object { $used -notcontains $_ })[0]
        if ($null -eq $lun) { throw "The IDE controller $bus of $name has no free location" }
    }
    $isoPath = [string]$%id%DiskISOPath%id%
    $iso = $null
    if ($isoPath -ne '') {
        $iso = Get-SCISO -ErrorAction Stop | Where-Object { $_.SharePath -eq $isoPath -or $_.Name -eq $isoPath } | Select-Object -First 1
        if (-not $iso) { throw "The ISO image $isoPath is not in the Virtual Machine Manager library" }
    }
    $drive = New-SCVirtualDVDDrive -VM $vm -Bus $bus -LUN $lun -ErrorAction Stop
    if ($iso) { Set-SCVirtualDVDDrive -VirtualDVDDrive $drive -ISO $iso -ErrorAction Stop | Out-Null }
    $msg = "Added a DVD drive at IDE $bus`:$lun to the virtual machine $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not add a DVD drive to the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
