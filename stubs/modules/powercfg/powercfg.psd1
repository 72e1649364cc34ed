# Stand-in for powercfg.exe, the Windows power scheme tool: /list and /setactive over the schemes
# file under $env:PEE_STANDIN_STATE (see the .psm1). There is no powercfg.exe on Linux, so a
# script's call of it finds this module's function.
@{
    RootModule        = 'powercfg.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = '6c4f2a85-1d9e-4b37-8e52-3a7d0b9f1c26'
    Description       = 'Stand-in for powercfg.exe (list and set the active power scheme) over a file.'
    FunctionsToExport = @('powercfg.exe')
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
