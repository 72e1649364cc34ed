# Lists the virtual machines of the Hyper-V host Computer with their states (Get-VM), one line
# each in the step's output and the policy log.
try {
    Import-Module Hyper-V -ErrorAction Stop
    $computer = $%id%Computer%id%
    $vms = @(Get-VM -ComputerName $computer -ErrorAction Stop)
    foreach ($vm in $vms) {
        $line = $vm.Name + ": " + $vm.State
        Log(2, $line)
        $line
    }
    $msg = "Found " + $vms.Count + " virtual machines on $computer"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the virtual machines of " + $%id%Computer%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
