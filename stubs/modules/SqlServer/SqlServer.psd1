# Stand-in for the module SqlServer (SQL Server's PowerShell cmdlets), which this machine does
# not have, nor a SQL Server. Only the cmdlet the catalogue scripts call: Invoke-Sqlcmd, over
# databases kept as SQLite files under $env:PEE_STANDIN_STATE (see the .psm1).
@{
    RootModule        = 'SqlServer.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = '8c4f2a61-5d3e-4b9a-a7e2-1f6b0c9d3e85'
    Description       = 'Stand-in for Invoke-Sqlcmd of the SqlServer module, over SQLite files.'
    FunctionsToExport = @('Invoke-Sqlcmd')
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
