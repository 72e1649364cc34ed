# Stand-in for the Windows module MSOnline (Azure Active Directory for Office 365: the tenant's
# online directory), which this machine cannot have. Only the cmdlets and parameters the
# catalogue scripts call. The tenant is one JSON file under $env:PEE_STANDIN_STATE (see the .psm1).
@{
    RootModule        = 'MSOnline.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = 'd4c0b1a2-7e35-4f08-9a61-2c5e8b3f7d10'
    Description       = 'Stand-in for the MSOnline cmdlets over a tenant kept in a file.'
    FunctionsToExport = @(
        'Connect-MsolService', 'Get-MsolCompanyInformation', 'Get-MsolDomain', 'Get-MsolPasswordPolicy',
        'Get-MsolUser', 'New-MsolUser', 'Set-MsolUser', 'Remove-MsolUser', 'Restore-MsolUser',
        'Set-MsolUserPassword', 'Set-MsolUserLicense', 'Get-MsolAccountSku', 'Get-MsolGroup',
        'Get-MsolGroupMember', 'Add-MsolGroupMember', 'Get-MsolRole', 'Get-MsolRoleMember', 'Get-MsolUserRole'
    )
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
