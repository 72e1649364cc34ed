# Resumes the paused virtual machine VMName (Resume-VM).
try {
    Import-Module Hyper-V -ErrorAction Stop
    $name = $%id%VMName%id%
    Resume-VM -Name $name -ErrorAction Stop
    $state = (Get-VM -Name $name -ErrorAction Stop).State
    $msg = "Resumed the virtual machine $name, now $state"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not resume the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
