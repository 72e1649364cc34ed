# Shuts down every running virtual machine of the Hyper-V host Computer through its Shutdown
# integration service (Stop-VM).
try {
    Import-Module Hyper-V -ErrorAction Stop
    $computer = $%id%Computer%id%
    $vms = @(Get-VM -ComputerName $computer -ErrorAction Stop | Where-Object { $_.State -eq 'Running' })
    foreach ($vm in $vms) {
        Stop-VM -ComputerName $computer -Name $vm.Name -Force -ErrorAction Stop
        $msg = "Shut down the virtual machine " + $vm.Name + " on $computer"
        Log(2, $msg)
    }
    $msg = "Shut down " + $vms.Count + " virtual machines on $computer"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not shut down the virtual machines of " + $%id%Computer%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
