# Removes the SCSI controller number ControllerId from the virtual machine VMName, or all its SCSI
# controllers when DeleteAllControllers is True (Remove-VMScsiController); the drives on a removed
# controller go with it. The VM must be off.
try {
    $name = $%id%VMName%id%
    if ($%id%DeleteAllControllers%id% -eq 'True') {
        $numbers = @((Get-VMScsiController -VMName $name -ErrorAction Stop).ControllerNumber)
    } else {
        $numbers = @([int]$%id%ControllerId%id%)
    }
    # The highest number first, so the numbers of the others stay as they are.
    foreach ($number in $numbers | Sort-Object -Descending) {
        Remove-VMScsiController -VMName $name -ControllerNumber $number -ErrorAction Stop
    }
    $msg = "Removed " + $numbers.Count + " SCSI controllers from the virtual machine $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not remove the SCSI controller of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
