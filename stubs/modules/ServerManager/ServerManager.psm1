# Stand-in for Get-WindowsFeature and Install-WindowsFeature over <state>/features.json under
# $env:PEE_STANDIN_STATE (default: pee-standin in the system temp folder), the roles, role services
# and features of the server:
#   [ { "Name": "Web-Server", "DisplayName": "Web Server (IIS)", "FeatureType": "Role",
#       "Installed": false, "Parent": null, "Depth": 1, "NumericId": 2 } ]
# FeatureType is Role, Role Service or Feature. Names are matched without regard to case.

function Get-FeatureFile {
    Join-Path $(if ($env:PEE_STANDIN_STATE) { $env:PEE_STANDIN_STATE } else { Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }) 'features.json'
}

function Read-FeatureRecords {
    $file = Get-FeatureFile
    @(if (Test-Path -LiteralPath $file) { Get-Content -LiteralPath $file -Raw | ConvertFrom-Json })
}

function ConvertTo-Feature($Record) {
    [PSCustomObject]@{
        PSTypeName     = 'Microsoft.Windows.ServerManager.Commands.Feature'
        Name           = $Record.Name
        DisplayName    = $Record.DisplayName
        FeatureType    = $Record.FeatureType
        Installed      = [bool]$Record.Installed
        InstallState   = $(if ($Record.Installed) { 'Installed' } else { 'Available' })
        Parent         = $Record.Parent
        Depth          = [int]$Record.Depth
        AdditionalInfo = @{ NumericId = $Record.NumericId; InstallName = $Record.Name }
    }
}

function Write-FeatureNotFound($Cmdlet, [string]$Name) {
    $Cmdlet.WriteError([System.Management.Automation.ErrorRecord]::new(
        [System.ArgumentException]::new("ArgumentNotValid: The role, role service, or feature name is not valid: '$Name'. The name was not found."),
        'NameDoesNotExist,Microsoft.Windows.ServerManager.Commands.AddWindowsFeatureCommand', [System.Management.Automation.ErrorCategory]::InvalidArgument, $Name))
}

function Get-WindowsFeature {
    [CmdletBinding()]
    param()
    foreach ($record in Read-FeatureRecords) { ConvertTo-Feature $record }
}

function Install-WindowsFeature {
    [CmdletBinding()]
    param(
        [Parameter(Position = 0, Mandatory = $true)] [string[]]$Name
    )
    $records = Read-FeatureRecords
    $changed = @()
    foreach ($n in $Name) {
        $record = $records | Where-Object { $_.Name -eq $n } | Select-Object -First 1
        if (-not $record) { Write-FeatureNotFound $PSCmdlet $n; return }
        if (-not $record.Installed) { $record.Installed = $true; $changed += $record }
    }
    ConvertTo-Json -InputObject $records -Depth 3 | Set-Content -LiteralPath (Get-FeatureFile)
    [PSCustomObject]@{
        Success       = $true
        RestartNeeded = 'No'
        FeatureResult = @($changed | ForEach-Object { ConvertTo-Feature $_ })
        ExitCode      = $(if ($changed.Count) { 'Success' } else { 'NoChangeNeeded' })
    }
}
