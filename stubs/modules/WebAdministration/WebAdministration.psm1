# Stand-in for the IIS cmdlets of WebAdministration. The server's configuration is files under
# <state>/iis, where <state> is $env:PEE_STANDIN_STATE (default: pee-standin in the system temp
# folder), in the shape of the configuration elements the real cmdlets return:
#   sites/<name>.json     { "name": "Default Web Site", "id": 1, "state": "Started|Stopped",
#                           "physicalPath": "...", "logFile": { "directory": "<log folder>" } }
#   apppools/<name>.json  { "name": "DefaultAppPool", "state": "Started|Stopped", "startTime": "..." }
#                         (startTime: when its worker process last started)
#   backups/<backup>/     a configuration backup: copies of sites/ and apppools/
# A site's log files are real files in <logFile.directory>/W3SVC<id>. Names are matched without
# regard to case, as IIS does.

function Get-IISStandInFolder([string]$Name) {
    $root = $env:PEE_STANDIN_STATE
    if ([string]::IsNullOrEmpty($root)) { $root = Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }
    $folder = Join-Path (Join-Path $root 'iis') $Name
    if (-not (Test-Path -LiteralPath $folder)) { New-Item -ItemType Directory -Path $folder -Force | Out-Null }
    $folder
}

# The records of one kind (sites, apppools), each with the file it came from.
function Get-IISRecords([string]$Kind) {
    foreach ($file in Get-ChildItem -LiteralPath (Get-IISStandInFolder $Kind) -Filter '*.json' -File) {
        $record = Get-Content -LiteralPath $file.FullName -Raw | ConvertFrom-Json
        $record | Add-Member -NotePropertyName FilePath -NotePropertyValue $file.FullName -Force
        $record
    }
}

function Save-IISRecord($Record) {
    $Record | Select-Object -Property * -ExcludeProperty FilePath | ConvertTo-Json -Depth 5 | Set-Content -LiteralPath $Record.FilePath
}

function Find-IISRecord([string]$Kind, [string]$Name, [string]$What) {
    $record = Get-IISRecords $Kind | Where-Object { $_.name -eq $Name } | Select-Object -First 1
    if (-not $record) { throw "Cannot find path 'IIS:\$What\$Name' because it does not exist." }
    $record
}

function Get-Website {
    [CmdletBinding()]
    param([Parameter(Position = 0)][string]$Name)
    Get-IISRecords 'sites' | Where-Object { [string]::IsNullOrEmpty($Name) -or $_.name -eq $Name } |
        Select-Object -Property * -ExcludeProperty FilePath
}

function Set-WebsiteState([string]$Name, [string]$State) {
    $site = Find-IISRecord 'sites' $Name 'Sites'
    $site.state = $State
    Save-IISRecord $site
}

function Start-Website {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Name)
    Set-WebsiteState $Name 'Started'
}

function Stop-Website {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Name)
    Set-WebsiteState $Name 'Stopped'
}

# Recycles a started pool: its worker process starts anew.
function Restart-WebAppPool {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Name)
    $pool = Find-IISRecord 'apppools' $Name 'AppPools'
    if ($pool.state -ne 'Started') { throw 'The object identifier does not represent a valid object. (Exception from HRESULT: 0x800710D8)' }
    $pool | Add-Member -NotePropertyName startTime -NotePropertyValue (Get-Date).ToString('o') -Force
    Save-IISRecord $pool
}

function Get-BackupFolder([string]$Name) {
    Join-Path (Get-IISStandInFolder 'backups') $Name
}

function Backup-WebConfiguration {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Name)
    $folder = Get-BackupFolder $Name
    if (Test-Path -LiteralPath $folder) { throw "Cannot create a file when that file already exists. (Backup '$Name')" }
    New-Item -ItemType Directory -Path $folder | Out-Null
    foreach ($kind in 'sites', 'apppools') { Copy-Item -LiteralPath (Get-IISStandInFolder $kind) -Destination $folder -Recurse }
    [PSCustomObject]@{ Name = $Name; CreationDate = (Get-Item -LiteralPath $folder).CreationTime }
}

function Restore-WebConfiguration {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Name)
    $folder = Get-BackupFolder $Name
    if (-not (Test-Path -LiteralPath $folder)) { throw "The configuration backup '$Name' does not exist." }
    foreach ($kind in 'sites', 'apppools') {
        $current = Get-IISStandInFolder $kind
        Remove-Item -LiteralPath $current -Recurse -Force
        Copy-Item -LiteralPath (Join-Path $folder $kind) -Destination (Split-Path $current) -Recurse
    }
}

function Remove-WebConfigurationBackup {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Name)
    $folder = Get-BackupFolder $Name
    if (-not (Test-Path -LiteralPath $folder)) { throw "The configuration backup '$Name' does not exist." }
    Remove-Item -LiteralPath $folder -Recurse -Force
}
