# Deletes the saved state of the saved virtual machine VMName (Remove-VMSavedState); the VM is then off.
try {
    Import-Module Hyper-V -ErrorAction Stop
    $name = $%id%VMName%id%
    Remove-VMSavedState -VMName $name -ErrorAction Stop
    $state = (Get-VM -Name $name -ErrorAction Stop).State
    $msg = "Deleted the saved state of the virtual machine $name, now $state"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not delete the saved state of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
