# Stand-in for the Windows module Defender (Microsoft Defender Antivirus), which PowerShell 7 on
# Linux does not have. Only the cmdlets the catalogue scripts call: Start-MpScan and
# Update-MpSignature; they record what was asked in a file under $env:PEE_STANDIN_STATE.
@{
    RootModule        = 'Defender.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = '1f9c3e57-6a2d-4b84-9c3e-7d5a1b0e6f29'
    Description       = 'Stand-in for Start-MpScan and Update-MpSignature, recording the requests in a file.'
    FunctionsToExport = @('Start-MpScan', 'Update-MpSignature')
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
