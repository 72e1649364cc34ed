# Stand-in for the Windows module NetSecurity (the Windows firewall cmdlets), which PowerShell 7
# on Linux does not have. Only the cmdlets and parameters the catalogue scripts call. The firewall's
# profiles and rules are a file under $env:PEE_STANDIN_STATE (see the .psm1).
@{
    RootModule        = 'NetSecurity.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = 'f2a9c7d3-8b1e-4d5a-9c36-1e7b4d0a6f85'
    Description       = 'Stand-in for the NetSecurity firewall cmdlets (profiles, rules, port filters), over a file.'
    FunctionsToExport = @('Get-NetFirewallProfile', 'Set-NetFirewallProfile', 'Get-NetFirewallRule', 'New-NetFirewallRule', 'Remove-NetFirewallRule', 'Get-NetFirewallPortFilter')
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
