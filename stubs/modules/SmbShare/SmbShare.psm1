# Stand-in for the SmbShare cmdlets Get-SmbShare and Remove-SmbShare over one JSON file per share
# in <state>/smbshares/<Name>.json, where <state> is $env:PEE_STANDIN_STATE (default: pee-standin
# in the system temp folder):
#   { "Name": "Reports", "Path": "C:\\Reports", "Description": "..." }
# Share names are matched without regard to case, as the server service does.

function Get-SmbShareFolder {
    $root = $env:PEE_STANDIN_STATE
    if ([string]::IsNullOrEmpty($root)) { $root = Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }
    $folder = Join-Path $root 'smbshares'
    if (-not (Test-Path -LiteralPath $folder)) { New-Item -ItemType Directory -Path $folder -Force | Out-Null }
    $folder
}

function Get-SmbShareRecords {
    foreach ($file in Get-ChildItem -LiteralPath (Get-SmbShareFolder) -Filter '*.json' -File) {
        $record = Get-Content -LiteralPath $file.FullName -Raw | ConvertFrom-Json
        if (-not $record.Name) { $record | Add-Member -NotePropertyName Name -NotePropertyValue $file.BaseName -Force }
        [PSCustomObject]@{
            PSTypeName  = 'Microsoft.Management.Infrastructure.CimInstance#ROOT/Microsoft/Windows/SMB/MSFT_SmbShare'
            Name        = $record.Name
            Path        = $record.Path
            Description = $record.Description
            FilePath    = $file.FullName
        }
    }
}

function Get-SmbShare {
    [CmdletBinding()]
    param([Parameter(Position = 0)][string[]]$Name)
    $shares = @(Get-SmbShareRecords)
    if (-not $Name) { return $shares | Select-Object -Property * -ExcludeProperty FilePath }
    foreach ($n in $Name) {
        $found = @($shares | Where-Object { $_.Name -like $n })
        if ($found.Count -eq 0) {
            $err = New-Object System.Management.Automation.ErrorRecord(
                (New-Object Microsoft.PowerShell.Commands.WriteErrorException("No MSFT_SmbShare objects found with property 'Name' equal to '$n'.")),
                'CmdletizationQuery_NotFound_Name,Get-SmbShare', [System.Management.Automation.ErrorCategory]::ObjectNotFound, $n)
            $PSCmdlet.WriteError($err)
            continue
        }
        $found | Select-Object -Property * -ExcludeProperty FilePath
    }
}

function Remove-SmbShare {
    [CmdletBinding(SupportsShouldProcess = $true, ConfirmImpact = 'High')]
    param([Parameter(Mandatory = $true, Position = 0)][string[]]$Name, [switch]$Force)
    foreach ($n in $Name) {
        $found = @(Get-SmbShareRecords | Where-Object { $_.Name -eq $n })
        if ($found.Count -eq 0) {
            $err = New-Object System.Management.Automation.ErrorRecord(
                (New-Object Microsoft.PowerShell.Commands.WriteErrorException("No MSFT_SmbShare objects found with property 'Name' equal to '$n'.")),
                'CmdletizationQuery_NotFound_Name,Remove-SmbShare', [System.Management.Automation.ErrorCategory]::ObjectNotFound, $n)
            $PSCmdlet.WriteError($err)
            continue
        }
        foreach ($share in $found) {
            if ($Force -or $PSCmdlet.ShouldProcess($share.Name, 'Remove share')) {
                Remove-Item -LiteralPath $share.FilePath -Force
            }
        }
    }
}
