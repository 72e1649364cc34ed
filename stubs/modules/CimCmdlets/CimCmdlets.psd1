# Stand-in for the module CimCmdlets (Get-CimInstance), which PowerShell 7 on Linux does not have.
# It answers the Win32_* classes the catalogue scripts query with what this machine shows
# (Win32Classes.ps1 says where each value comes from) and leaves a property empty where Linux
# does not show it; it invents no values.
@{
    RootModule        = 'CimCmdlets.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = '4e2b7c91-3d5a-4f60-9a1e-8c7d2b5f3e04'
    Description       = 'Stand-in for Get-CimInstance over the Win32 hardware classes, read off this machine.'
    FunctionsToExport = @('Get-CimInstance')
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
