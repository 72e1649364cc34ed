# Stand-in for the Windows module WebAdministration (the IIS cmdlets), which PowerShell 7 on Linux
# does not have. Only the cmdlets the catalogue scripts call: web sites, application pools and
# configuration backups, over files under $env:PEE_STANDIN_STATE (see the .psm1).
@{
    RootModule        = 'WebAdministration.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = '6f2d8c41-93a7-4b0e-8e15-2c9b7d4a0f61'
    Description       = 'Stand-in for the WebAdministration cmdlets Get-Website, Start-Website, Stop-Website, Restart-WebAppPool and the configuration backup cmdlets, over files.'
    FunctionsToExport = @('Get-Website', 'Start-Website', 'Stop-Website', 'Restart-WebAppPool',
                          'Backup-WebConfiguration', 'Restore-WebConfiguration', 'Remove-WebConfigurationBackup')
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
