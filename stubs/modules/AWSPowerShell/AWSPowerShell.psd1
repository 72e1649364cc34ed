# Stand-in for the module AWSPowerShell (AWS Tools for Windows PowerShell): only the Amazon S3
# cmdlets the catalogue scripts call, over a folder per bucket under $env:PEE_STANDIN_STATE (see
# the .psm1). Nothing is sent to AWS.
@{
    RootModule        = 'AWSPowerShell.psm1'
    ModuleVersion     = '1.0.0'
    GUID              = 'd8b1e5a3-7c42-4e9f-a61d-3b5f0c92e7a4'
    Description       = 'Stand-in for the S3 cmdlets Get-S3Bucket, New-S3Bucket, Remove-S3Bucket, Write-S3Object and Read-S3Object, over folders.'
    FunctionsToExport = @('Get-S3Bucket', 'New-S3Bucket', 'Remove-S3Bucket', 'Write-S3Object', 'Read-S3Object')
    CmdletsToExport   = @()
    AliasesToExport   = @()
    VariablesToExport = @()
}
