# Stand-in for the module PSWindowsUpdate (the Windows Update Agent search from PowerShell), which
# this machine does not have. Only the cmdlet the catalogue scripts call: Get-WindowsUpdate, over
# the updates file under $env:PEE_STANDIN_STATE (see the .psm1).
@{
    RootModule        = 'PSWindowsUpdate.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = '3a6e8c20-4b1f-4d97-8e5a-9c2d7f1b3e64'
    Description       = 'Stand-in for Get-WindowsUpdate over a file of the updates the update service offers.'
    FunctionsToExport = @('Get-WindowsUpdate')
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
