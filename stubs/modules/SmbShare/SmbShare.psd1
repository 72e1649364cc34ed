# Stand-in for the Windows module SmbShare (the SMB share cmdlets), which PowerShell 7 on Linux
# does not have. Only the cmdlets the catalogue scripts call: Get-SmbShare and Remove-SmbShare.
# The shares are files under $env:PEE_STANDIN_STATE (see the .psm1).
@{
    RootModule        = 'SmbShare.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = '3b7e9d14-2c6a-4f1e-9b58-7a0d4c2e61f3'
    Description       = 'Stand-in for the SmbShare cmdlets Get-SmbShare and Remove-SmbShare, over files.'
    FunctionsToExport = @('Get-SmbShare', 'Remove-SmbShare')
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
