# Stand-in for the Windows part of the module Microsoft.PowerShell.Management: the service cmdlets,
# the classic event log cmdlets, the domain membership cmdlets and the System Restore cmdlets, which
# PowerShell 7 on Linux does not have. The name carries
# ".Windows" because Microsoft.PowerShell.Management itself is loaded in every runspace here; a
# script's plain call of one of these cmdlets finds no such command and PowerShell then imports
# the first module on PSModulePath that exports it: this one (stubs/modules comes first).
# The state is kept in files under $env:PEE_STANDIN_STATE (see the .psm1).
@{
    RootModule        = 'Microsoft.PowerShell.Management.Windows.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = '6f1d3c2e-9a4b-4e57-8f2a-3b6c1d0e5a71'
    Description       = 'Stand-in for the Windows service, event log and domain membership cmdlets of Microsoft.PowerShell.Management, over files.'
    FunctionsToExport = @(
        'Get-Service', 'Start-Service', 'Stop-Service', 'Restart-Service', 'Set-Service',
        'Get-EventLog', 'New-EventLog', 'Write-EventLog', 'Clear-EventLog', 'Limit-EventLog', 'Remove-EventLog',
        'Add-Computer', 'Remove-Computer',
        'Checkpoint-Computer', 'Enable-ComputerRestore', 'Disable-ComputerRestore', 'Restore-Computer'
    )
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
