# Stand-in for reg.exe, the Windows registry command-line tool. On Linux there is no reg on PATH,
# so a script's plain call finds this module's function instead.
@{
    RootModule        = 'reg.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = '9c4a1e37-5d2b-4f08-a6e1-3f7b2c9d8e54'
    Description       = 'Stand-in for reg.exe (query, export, import, delete) over registry files.'
    FunctionsToExport = @('reg')
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
