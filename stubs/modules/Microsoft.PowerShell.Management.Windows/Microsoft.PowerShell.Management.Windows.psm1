# Stand-in for the Windows service, classic event log and domain membership cmdlets of
# Microsoft.PowerShell.Management.
# State: files under the folder named by $env:PEE_STANDIN_STATE (default: pee-standin in the
# system temp folder), so that what one call changes the next one sees:
#   services/<Name>.json   one file per service (Services.ps1 describes it)
#   eventlogs/<Log>.json   one file per classic event log (EventLog.ps1 describes it)
#   computer/membership.json  this computer's domain or workgroup (Computer.ps1 describes it)
#   restore.json           System Restore: drives, restore points, restores (SystemRestore.ps1)
# This stand-in holds one machine: the local computer. Any other ComputerName fails as an
# unreachable computer does.

function Get-StandInFolder([string]$Name) {
    $root = $env:PEE_STANDIN_STATE
    if ([string]::IsNullOrEmpty($root)) { $root = Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }
    $folder = Join-Path $root $Name
    if (-not (Test-Path -LiteralPath $folder)) { New-Item -ItemType Directory -Path $folder -Force | Out-Null }
    $folder
}

function Test-LocalComputer([string]$ComputerName) {
    [string]::IsNullOrEmpty($ComputerName) -or
        @('.', 'localhost', '127.0.0.1', '::1', [Environment]::MachineName) -contains $ComputerName
}

. (Join-Path $PSScriptRoot 'Services.ps1')
. (Join-Path $PSScriptRoot 'EventLog.ps1')
. (Join-Path $PSScriptRoot 'Computer.ps1')
. (Join-Path $PSScriptRoot 'SystemRestore.ps1')
