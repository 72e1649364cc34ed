# Stand-in for the SharePoint snap-in Microsoft.SharePoint.PowerShell (SharePoint Server's
# cmdlets), which PowerShell 7 on Linux cannot load. Only the cmdlets the catalogue scripts call:
# site collections and their users, backup/restore, export/import, managed paths and content
# databases, over files under $env:PEE_STANDIN_STATE (see the .psm1).
@{
    RootModule        = 'Microsoft.SharePoint.PowerShell.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = '9a4c7e12-5b3f-4d80-b6e9-0f1a2c8d7e53'
    Description       = 'Stand-in for the SharePoint cmdlets New-SPUser, Remove-SPUser, Backup-SPSite, Restore-SPSite, Export-SPWeb, Import-SPWeb, Get-SPManagedPath, Move-SPSite and Remove-SPContentDatabase, over files.'
    FunctionsToExport = @('New-SPUser', 'Remove-SPUser', 'Backup-SPSite', 'Restore-SPSite', 'Export-SPWeb', 'Import-SPWeb',
                          'Get-SPManagedPath', 'Move-SPSite', 'Remove-SPContentDatabase')
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
