# Removes every hard drive of the virtual machine VMName (Get-VMHardDiskDrive, Remove-VMHardDiskDrive);
# the disk files stay.
try {
    $name = $%id%VMName%id%
    $drives = @(Get-VMHardDiskDrive -VMName $name -ErrorAction Stop)
    $drives | Remove-VMHardDiskDrive -ErrorAction Stop
    $msg = "Removed " + $drives.Count + " hard drives from the virtual machine $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not remove the hard drives of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
