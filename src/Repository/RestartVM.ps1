# Restarts the running virtual machine VMName (Restart-VM).
try {
    Import-Module Hyper-V -ErrorAction Stop
    $name = $%id%VMName%id%
    Restart-VM -Name $name -Force -ErrorAction Stop
    $state = (Get-VM -Name $name -ErrorAction Stop).State
    $msg = "Restarted the virtual machine $name, now $state"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not restart the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
