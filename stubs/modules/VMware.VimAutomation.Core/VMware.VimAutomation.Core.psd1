# Stand-in for the VMware PowerCLI module VMware.VimAutomation.Core (a VMware server and its
# virtual machines), which this machine does not have. Only the cmdlets the catalogue scripts
# call: Connect-VIServer, Disconnect-VIServer, Get-VM, Start-VM, Shutdown-VMGuest, Suspend-VM.
# Each server is a file under $env:PEE_STANDIN_STATE (see the .psm1).
@{
    RootModule        = 'VMware.VimAutomation.Core.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = '0c8e2a46-9d3b-4f71-b5e2-4a6c8e0d2f13'
    Description       = 'Stand-in for the PowerCLI server and guest power cmdlets, over files.'
    FunctionsToExport = @('Connect-VIServer', 'Disconnect-VIServer', 'Get-VM', 'Start-VM', 'Shutdown-VMGuest', 'Suspend-VM')
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
