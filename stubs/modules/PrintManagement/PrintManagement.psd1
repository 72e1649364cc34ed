# Stand-in for the Windows module PrintManagement (the print spooler cmdlets), which PowerShell 7
# on Linux does not have. Only the cmdlets and parameters the catalogue scripts call. The print
# servers are files under $env:PEE_STANDIN_STATE (see the .psm1).
@{
    RootModule        = 'PrintManagement.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = '8d3f1b62-4e9a-4c7d-b2e5-6a1c0f9d7e48'
    Description       = 'Stand-in for the PrintManagement cmdlets (printers, drivers, print jobs), over files.'
    FunctionsToExport = @('Get-Printer', 'Add-Printer', 'Get-PrinterDriver', 'Add-PrinterDriver', 'Remove-PrinterDriver', 'Get-PrintJob', 'Remove-PrintJob')
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
