# Stand-in for quser.exe (query user), the Windows tool that lists the user sessions. There is no
# quser.exe on Linux, so a script's call of it finds this module's function. The sessions are a
# file under $env:PEE_STANDIN_STATE (see the .psm1).
@{
    RootModule        = 'quser.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = '7a3c5e21-8b4d-4c6f-9e10-2d4b6a8c0e13'
    Description       = 'Stand-in for quser.exe (query user) over the sessions file.'
    FunctionsToExport = @('quser.exe')
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
