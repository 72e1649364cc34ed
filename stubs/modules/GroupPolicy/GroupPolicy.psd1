# Stand-in for the Windows module GroupPolicy (GPMC), which PowerShell 7 on Linux does not have.
# Only the cmdlets and parameters the catalogue scripts call: Backup-GPO, Get-GPOReport and
# Restore-GPO, over files (see the .psm1); backups and reports are real files.
@{
    RootModule        = 'GroupPolicy.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = 'e5b2a9c4-7d31-4f86-a0c2-9e4f1b6d8a27'
    Description       = 'Stand-in for the GroupPolicy cmdlets Backup-GPO, Get-GPOReport and Restore-GPO, over files.'
    FunctionsToExport = @('Backup-GPO', 'Get-GPOReport', 'Restore-GPO')
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
