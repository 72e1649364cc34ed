# Stand-in for shutdown.exe, the Windows shutdown tool, for its hibernate switch (/h). Scripts call
# it as shutdown.exe, so Linux's own shutdown is never reached; this function records what was
# asked and powers nothing down.
@{
    RootModule        = 'shutdown.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = '9b1d4f62-7c3e-4a85-b2d0-1f6e8a3c5d97'
    Description       = 'Stand-in for shutdown.exe /h: records the request, powers nothing down.'
    FunctionsToExport = @('shutdown.exe')
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
