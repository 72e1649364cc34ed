# Adds a SCSI controller to the virtual machine VMName, which must be off (Add-VMScsiController).
try {
    $name = $%id%VMName%id%
    Add-VMScsiController -VMName $name -ErrorAction Stop
    $count = @(Get-VMScsiController -VMName $name -ErrorAction Stop).Count
    $msg = "Added a SCSI controller to the virtual machine $name, which now has $count"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not add a SCSI controller to the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
