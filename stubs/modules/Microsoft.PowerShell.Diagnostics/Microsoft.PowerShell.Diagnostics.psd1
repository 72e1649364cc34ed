# Stand-in for Get-Counter of the Windows module Microsoft.PowerShell.Diagnostics, which PowerShell
# 7 on Linux does not have. It reads the counter sets this machine can give (processors, memory,
# logical disks, network interfaces, system) off /proc and the mounted file systems; see the .psm1.
@{
    RootModule        = 'Microsoft.PowerShell.Diagnostics.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = '5b7d9e31-2c4a-4f68-8a1b-6e3c0d5f7a92'
    Description       = 'Stand-in for Get-Counter over the counters this Linux machine can read.'
    FunctionsToExport = @('Get-Counter')
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
