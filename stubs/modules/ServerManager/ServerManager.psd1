# Stand-in for the Windows Server module ServerManager (roles and features), which PowerShell 7 on
# Linux does not have. Only the cmdlets the catalogue scripts call: Get-WindowsFeature and
# Install-WindowsFeature. The features are a file under $env:PEE_STANDIN_STATE (see the .psm1).
@{
    RootModule        = 'ServerManager.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = '8d2f6a14-3c7b-4e95-a0d1-5b9e2c4f7a38'
    Description       = 'Stand-in for Get-WindowsFeature and Install-WindowsFeature, over a file.'
    FunctionsToExport = @('Get-WindowsFeature', 'Install-WindowsFeature')
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
