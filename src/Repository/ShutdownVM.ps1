# Shuts down the running virtual machine VMName through its Shutdown integration service (Stop-VM).
try {
    Import-Module Hyper-V -ErrorAction Stop
    $name = $%id%VMName%id%
    Stop-VM -Name $name -Force -ErrorAction Stop
    $state = (Get-VM -Name $name -ErrorAction Stop).State
    $msg = "Shut down the virtual machine $name, now $state"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not shut down the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
