# Stand-in for the Windows module DnsServer (the DNS server cmdlets), which PowerShell 7 on Linux
# does not have. Only the cmdlets and parameters the catalogue scripts call: zones, A and MX
# records and scavenging, over files (see the .psm1).
@{
    RootModule        = 'DnsServer.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = 'c3d8f1a6-5e2b-4a7c-8f19-6b0d2e4a9c35'
    Description       = 'Stand-in for the DnsServer cmdlets the catalogue calls, over files.'
    FunctionsToExport = @('Get-DnsServerZone', 'Get-DnsServerResourceRecord', 'Add-DnsServerResourceRecordA', 'Add-DnsServerResourceRecordMX',
        'Remove-DnsServerResourceRecord', 'Set-DnsServerScavenging')
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
