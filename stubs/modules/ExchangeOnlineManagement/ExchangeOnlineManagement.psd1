# Stand-in for the Windows module ExchangeOnlineManagement (Exchange Online PowerShell: the
# tenant's mail server), which this machine cannot reach. Only the cmdlets and parameters the
# catalogue scripts call. The tenant is the JSON file the MSOnline stand-in keeps (see the .psm1).
@{
    RootModule        = 'ExchangeOnlineManagement.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = '8a2f6c41-3d9e-4b70-a5c8-1e7d0f9b2c63'
    Description       = 'Stand-in for the Exchange Online cmdlets over a tenant kept in a file.'
    FunctionsToExport = @(
        'Connect-ExchangeOnline', 'Disconnect-ExchangeOnline', 'Get-OrganizationConfig',
        'Get-Mailbox', 'Set-Mailbox', 'New-Mailbox', 'Remove-Mailbox', 'Get-MailboxStatistics',
        'Get-MailboxFolderStatistics', 'Get-LogonStatistics',
        'Get-DistributionGroup', 'New-DistributionGroup', 'Set-DistributionGroup', 'Remove-DistributionGroup',
        'Get-DistributionGroupMember', 'Add-DistributionGroupMember', 'Remove-DistributionGroupMember', 'Get-RoleGroup',
        'Get-MailboxPermission', 'Add-MailboxPermission', 'Remove-MailboxPermission',
        'Get-MailboxFolderPermission', 'Add-MailboxFolderPermission', 'Remove-MailboxFolderPermission',
        'Get-RecipientPermission', 'Add-RecipientPermission', 'Remove-RecipientPermission'
    )
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
