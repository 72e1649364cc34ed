# Stand-in for rundll32.exe with the two entry points the catalogue scripts call:
# powrprof.dll,SetSuspendState (sleep or hibernate) and user32.dll,LockWorkStation. There is no
# rundll32 on Linux; this function records what was asked and suspends or locks nothing.
@{
    RootModule        = 'rundll32.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = '2e7a9c13-5f4b-4d68-a1e3-8b0c6d2f4e75'
    Description       = 'Stand-in for rundll32.exe (SetSuspendState, LockWorkStation): records the request.'
    FunctionsToExport = @('rundll32.exe')
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
