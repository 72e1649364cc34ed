# Pauses the running virtual machine VMName (Suspend-VM).
try {
    Import-Module Hyper-V -ErrorAction Stop
    $name = $%id%VMName%id%
    Suspend-VM -Name $name -ErrorAction Stop
    $state = (Get-VM -Name $name -ErrorAction Stop).State
    $msg = "Paused the virtual machine $name, now $state"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not pause the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
