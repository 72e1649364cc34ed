# Stand-in for Get-WindowsFeature and Install-WindowsFeature over <state>/features.json under
# $env:PEE_STANDIN_STATE (default: pee-standin in the system temp folder), the roles, role services
# and features of the server:
#   [ { "Name": "Web-Server", "DisplayName": "Web Server (IIS)", "FeatureType": "Role",
#       "Installed": false, "Parent": null, "Depth": 1, "NumericId": 2 } ]
# FeatureType is Role, Role Service or Feature. Names are matched without regard to case. This
# stand-in holds one machine: the local computer.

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

function Assert-FeatureComputer([string]$ComputerName) {
    if ($ComputerName -and @('.', 'localhost', '127.0.0.1', [Environment]::MachineName) -notcontains $ComputerName) {
        throw "The WinRM client cannot process the request. The computer $ComputerName cannot be reached."
    }
}

function Write-FeatureNotFound($Cmdlet, [string]$Name) {
    $Cmdlet.WriteError([System.Management.Automation.ErrorRecord]::new(
        [System.ArgumentException]::new("ArgumentNotValid: The role, role service, or feature name is not valid: '$Name'. The name was not found."),
        'NameDoesNotExist,Microsoft.Windows.ServerManager.Commands.GetWindowsFeatureCommand', [System.Management.Automation.ErrorCategory]::InvalidArgument, $Name))
}

function Get-WindowsFeature {
    [CmdletBinding()]
    param([Parameter(Position = 0)] [string[]]$Name = '*', [Alias('Cn')] [string]$ComputerName)
    Assert-FeatureComputer $ComputerName
    $records = Read-FeatureRecords
    foreach ($n in $Name) {
        $found = @($records | Where-Object { $_.Name -like $n })
        if ($found.Count -eq 0 -and -not [System.Management.Automation.WildcardPattern]::ContainsWildcardCharacters($n)) { Write-FeatureNotFound $PSCmdlet $n }
        foreach ($record in $found) { ConvertTo-Feature $record }
    }
}

function Install-WindowsFeature {
    [CmdletBinding()]
    param(
        [Parameter(Position = 0, Mandatory = $true)] [string[]]$Name,
        [switch]$IncludeAllSubFeature, [switch]$IncludeManagementTools, [switch]$Restart,
        [Alias('Cn')] [string]$ComputerName
    )
    Assert-FeatureComputer $ComputerName
    $records = Read-FeatureRecords
    $changed = @()
    foreach ($n in $Name) {
        $record = $records | Where-Object { $_.Name -eq $n } | Select-Object -First 1
        if (-not $record) { Write-FeatureNotFound $PSCmdlet $n; return }
        $selected = @($record) + @(if ($IncludeAllSubFeature) { $records | Where-Object { $_.Parent -eq $record.Name } })
        foreach ($r in $selected | Where-Object { -not $_.Installed }) { $r.Installed = $true; $changed += $r }
    }
    ConvertTo-Json -InputObject $records -Depth 3 | Set-Content -LiteralPath (Get-FeatureFile)
    [PSCustomObject]@{
        Success       = $true
        RestartNeeded = 'No'
        FeatureResult = @($changed | ForEach-Object { ConvertTo-Feature $_ })
        ExitCode      = $(if ($changed.Count) { 'Success' } else { 'NoChangeNeeded' })
    }
}
