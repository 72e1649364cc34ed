# Stand-in for the Windows module IISAdministration, which PowerShell 7 on Linux does not have.
# Only the cmdlet the catalogue scripts call: Get-IISAppPool, over the application pool files the
# WebAdministration stand-in keeps under $env:PEE_STANDIN_STATE (see the .psm1).
@{
    RootModule        = 'IISAdministration.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = 'c3a95e27-1d84-4f6b-a0c2-58e7b91d4c3a'
    Description       = 'Stand-in for the IISAdministration cmdlet Get-IISAppPool, over files.'
    FunctionsToExport = @('Get-IISAppPool')
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
