# Starts every virtual machine of the Hyper-V host Computer that is off or saved (Start-VM).
try {
    Import-Module Hyper-V -ErrorAction Stop
    $computer = $%id%Computer%id%
    $vms = @(Get-VM -ComputerName $computer -ErrorAction Stop | Where-Object { $_.State -eq 'Off' -or $_.State -eq 'Saved' })
    foreach ($vm in $vms) {
        Start-VM -ComputerName $computer -Name $vm.Name -ErrorAction Stop
        $msg = "Started the virtual machine " + $vm.Name + " on $computer"
        Log(2, $msg)
    }
    $msg = "Started " + $vms.Count + " virtual machines on $computer"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not start the virtual machines of " + $%id%Computer%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
