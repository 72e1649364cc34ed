# Creates the checkpoint (snapshot) SnapshotName of the virtual machine VMName through Virtual
# Machine Manager (Get-SCVirtualMachine, New-SCVMCheckpoint).
try {
    $name = $%id%VMName%id%
    $snapshot = $%id%SnapshotName%id%
    $vm = Get-SCVirtualMachine -Name $name -ErrorAction Stop | Select-Object -First 1
    if (-not $vm) { throw "Virtual Machine Manager has no virtual machine named $name" }
    New-SCVMCheckpoint -VM $vm -Name $snapshot -ErrorAction Stop | Out-Null
    $msg = "Created the checkpoint $snapshot of the virtual machine $name on " + $vm.VMHost
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not create the checkpoint " + $%id%SnapshotName%id% + " of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
