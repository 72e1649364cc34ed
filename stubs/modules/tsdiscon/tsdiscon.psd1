# Stand-in for tsdiscon.exe, the Windows tool that disconnects a user session (it stays logged
# on). There is no tsdiscon.exe on Linux, so a script's call of it finds this module's function.
# The sessions are a file under $env:PEE_STANDIN_STATE (see the .psm1).
@{
    RootModule        = 'tsdiscon.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = '5d8e1f47-2a6b-4b3c-8d91-6e0f3a7c2b58'
    Description       = 'Stand-in for tsdiscon.exe over the sessions file.'
    FunctionsToExport = @('tsdiscon.exe')
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
