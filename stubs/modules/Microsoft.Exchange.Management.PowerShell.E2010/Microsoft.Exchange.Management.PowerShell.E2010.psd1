# Stand-in for the Exchange management snap-in Microsoft.Exchange.Management.PowerShell.E2010 (the
# Exchange Management Shell's cmdlets), which this machine does not have. PowerShell 7 has no
# snap-ins: the catalogue scripts import the snap-in's name as a module, and this one answers.
# Only the cmdlets and parameters the scripts call. The organization (databases, mailboxes,
# distribution groups, address lists, export requests) is kept in files under
# $env:PEE_STANDIN_STATE (see the .psm1).
@{
    RootModule        = 'Microsoft.Exchange.Management.PowerShell.E2010.psm1'
    ModuleVersion     = '14.3.0'
    GUID              = 'c5a0f7e2-4d3b-4b8e-9f61-2a7d5e90b3c4'
    Description       = 'Stand-in for the Exchange 2010 management cmdlets, over files.'
    FunctionsToExport = @(
        'Get-OrganizationConfig', 'Get-ExchangeServer',
        'Get-MailboxDatabase', 'Set-MailboxDatabase', 'Mount-Database', 'Dismount-Database',
        'Get-Mailbox', 'New-Mailbox', 'Remove-Mailbox', 'Connect-Mailbox', 'Set-Mailbox',
        'Get-MailboxStatistics', 'Get-MailboxFolderStatistics', 'Get-MailboxPermission',
        'Set-MailboxAutoReplyConfiguration', 'New-MailboxExportRequest', 'Get-MailboxExportRequest',
        'Get-Recipient', 'Get-GlobalAddressList'
    )
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
