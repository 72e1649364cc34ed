# Stand-in for netsh.exe, the Windows network shell. On Linux there is no netsh on PATH, so a
# script's plain call finds this module's function instead.
@{
    RootModule        = 'netsh.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = '0b6d4e29-7f3a-4c81-a5e7-9d2c8b1f4a60'
    Description       = 'Stand-in for netsh.exe (advfirewall reset) over the NetSecurity stand-in file.'
    FunctionsToExport = @('netsh')
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
