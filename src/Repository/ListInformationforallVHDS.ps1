# The virtual hard disks of the virtual machine VMName (Get-VM, Get-VHD -VMId), and their number.
# Get-VM is named with its module: VMware PowerCLI has a Get-VM too.
try {
    $name = $%id%VMName%id%
    $vm = Hyper-V\Get-VM -Name $name -ErrorAction Stop | Select-Object -First 1
    $disks = @(Get-VHD -VMId $vm.VMId -ErrorAction Stop)
    $%id%VHD%id% = $disks
    $%id%VHDCount%id% = $disks.Count
    $msg = "Found " + $disks.Count + " virtual hard disks of the virtual machine $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the virtual hard disks of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
