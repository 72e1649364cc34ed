# Stand-in for the System Center Virtual Machine Manager module (virtualmachinemanager), which
# this machine does not have: only the cmdlets the catalogue scripts call, over the Hyper-V
# stand-in's hosts and VMs (see virtualmachinemanager.psm1).
@{
    RootModule        = 'virtualmachinemanager.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = '4f6b1e29-3c8d-4a75-b0e2-9d7a61c5f318'
    Description       = 'Stand-in for the Virtual Machine Manager cmdlets, over the Hyper-V stand-in state.'
    FunctionsToExport = @(
        'Get-SCVirtualMachine', 'New-SCVMCheckpoint', 'Get-SCVirtualDVDDrive', 'New-SCVirtualDVDDrive',
        'Set-SCVirtualDVDDrive', 'Remove-SCVirtualDVDDrive', 'Get-SCISO'
    )
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
