# Stand-in for wevtutil.exe, the Windows event log command-line tool. On Linux there is no
# wevtutil on PATH, so a script's plain call finds this module's function instead.
@{
    RootModule        = 'wevtutil.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = '2b7e4f90-1c3d-4a8e-9b65-7d2f0e8c4a13'
    Description       = 'Stand-in for wevtutil.exe (export-log) over the event log stand-in files.'
    FunctionsToExport = @('wevtutil')
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
