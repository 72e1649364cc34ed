# Stand-in for printui.exe, the Windows printer settings program (the options of
# rundll32 printui.dll,PrintUIEntry). On Linux there is no printui on PATH, so a script's plain
# call finds this module's function instead.
@{
    RootModule        = 'printui.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = 'c41e7a95-2b8d-4f36-9e0a-5d7b3c1f8e62'
    Description       = 'Stand-in for printui.exe (/y set the default printer, /k print a test page) over the PrintManagement stand-in files.'
    FunctionsToExport = @('printui')
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
