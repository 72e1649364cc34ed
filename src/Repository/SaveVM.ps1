# Saves the state of the running or paused virtual machine VMName (Save-VM); the VM is then saved.
try {
    Import-Module Hyper-V -ErrorAction Stop
    $name = $%id%VMName%id%
    Save-VM -Name $name -ErrorAction Stop
    $state = (Get-VM -Name $name -ErrorAction Stop).State
    $msg = "Saved the virtual machine $name, now $state"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not save the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
