# Stand-in for the Windows module Microsoft.PowerShell.LocalAccounts (the local user and group
# cmdlets), which PowerShell 7 on Linux does not have. Only the cmdlets and parameters the
# catalogue scripts call. The account database is a file under $env:PEE_STANDIN_STATE (see the .psm1).
@{
    RootModule        = 'Microsoft.PowerShell.LocalAccounts.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = '5e2c8a41-7b3d-4f6e-a1c9-0d4b6e8f2a37'
    Description       = 'Stand-in for the local user and group cmdlets of Microsoft.PowerShell.LocalAccounts, over a file.'
    FunctionsToExport = @(
        'Get-LocalUser', 'New-LocalUser', 'Remove-LocalUser', 'Enable-LocalUser', 'Disable-LocalUser',
        'Rename-LocalUser', 'Set-LocalUser', 'Get-LocalGroup', 'Get-LocalGroupMember',
        'Add-LocalGroupMember', 'Remove-LocalGroupMember'
    )
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
