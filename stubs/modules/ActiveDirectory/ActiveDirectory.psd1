# Stand-in for the Windows module ActiveDirectory (RSAT), which PowerShell 7 on Linux does not
# have. Only the cmdlets and parameters the catalogue scripts call, over one state file (see the
# .psm1): users, groups, computers, OUs and sites of one domain, its forest, its domain
# controllers, their replication and its trusts.
@{
    RootModule        = 'ActiveDirectory.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = 'a7c51e2d-48f3-4b0e-9d16-2e8f5b3c7a94'
    Description       = 'Stand-in for the ActiveDirectory cmdlets the catalogue calls, over a JSON file.'
    FunctionsToExport = @(
        'Get-ADDomain', 'Get-ADForest', 'Get-ADRootDSE', 'Get-ADDomainController', 'Get-ADTrust',
        'Get-ADUser', 'Get-ADGroup', 'Get-ADComputer', 'Get-ADObject', 'New-ADUser', 'New-ADGroup', 'New-ADComputer', 'New-ADObject',
        'Remove-ADUser', 'Remove-ADGroup', 'Remove-ADComputer', 'Set-ADUser', 'Enable-ADAccount', 'Disable-ADAccount',
        'Unlock-ADAccount', 'Set-ADAccountPassword', 'Search-ADAccount', 'Add-ADGroupMember', 'Remove-ADGroupMember',
        'Get-ADGroupMember', 'Get-ADPrincipalGroupMembership', 'Get-ADAccountAuthorizationGroup',
        'Get-ADReplicationSite', 'Get-ADReplicationConnection', 'Get-ADReplicationPartnerMetadata',
        'Get-ADReplicationQueueOperation', 'Sync-ADObject'
    )
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
