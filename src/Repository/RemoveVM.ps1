# Deletes the virtual machine VMName of this Hyper-V host (Remove-VM); its virtual hard disk files
# stay.
try {
    $name = $%id%VMName%id%
    Remove-VM -Name $name -Force -ErrorAction Stop
    $msg = "Removed the virtual machine $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not remove the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
