# Starts the virtual machine VMName of this Hyper-V host (Start-VM): an off or saved VM runs.
try {
    Import-Module Hyper-V -ErrorAction Stop
    $name = $%id%VMName%id%
    Start-VM -Name $name -ErrorAction Stop
    $state = (Get-VM -Name $name -ErrorAction Stop).State
    $msg = "Started the virtual machine $name, now $state"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not start the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
