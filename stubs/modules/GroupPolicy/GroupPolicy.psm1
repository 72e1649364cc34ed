# Stand-in for Backup-GPO, Get-GPOReport and Restore-GPO. The group policy objects of a domain
# are files <state>/grouppolicy/<domain>/<Id>.json, where <state> is $env:PEE_STANDIN_STATE
# (default: pee-standin in the system temp folder):
#   { "DisplayName": "Default Domain Policy", "Id": "31b2f340-016d-11d2-945f-00c04fb984f9",
#     "GpoStatus": "AllSettingsEnabled", "Description": "", "CreationTime": "...",
#     "ModificationTime": "...", "Settings": { "MinimumPasswordLength": 7 } }
# A backup is a folder {<backup id>} in the backup directory holding bkupInfo.xml (which GPO,
# when, the comment) and gpo.json (the GPO as it was). A domain without a folder does not exist.

function Get-GpoDomainFolder([string]$Domain, [string]$Server) {
    $root = $env:PEE_STANDIN_STATE
    if ([string]::IsNullOrEmpty($root)) { $root = Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }
    $folder = Join-Path (Join-Path $root 'grouppolicy') $Domain
    if (-not $Domain -or -not (Test-Path -LiteralPath $folder -PathType Container)) { throw 'The specified domain either does not exist or could not be contacted.' }
    # A Server given is the domain or one of its domain controllers (those of the ActiveDirectory stand-in).
    if ($Server -and (ActiveDirectory\Get-ADDomain -Server $Server).DNSRoot -ne $Domain) { throw 'The specified domain either does not exist or could not be contacted.' }
    $folder
}

# The GPOs of the domain named Name (or with the Id Guid), or all of them with All.
function Get-GpoRecords([string]$Domain, [string]$Name, [string]$Guid, [switch]$All, [string]$Server) {
    $gpos = @(Get-ChildItem -LiteralPath (Get-GpoDomainFolder $Domain $Server) -Filter '*.json' -File | ForEach-Object { Get-Content -LiteralPath $_.FullName -Raw | ConvertFrom-Json })
    if ($All) { return $gpos }
    $found = @($gpos | Where-Object { ($Name -and $_.DisplayName -eq $Name) -or ($Guid -and $_.Id -eq $Guid.Trim('{}')) })
    if ($found.Count -eq 0) { throw "The GPO '$Name$Guid' was not found in the $Domain domain." }
    $found
}

function Get-GpoBackups([string]$Path) {
    if (-not (Test-Path -LiteralPath $Path -PathType Container)) { throw "The backup directory $Path cannot be found." }
    foreach ($dir in Get-ChildItem -LiteralPath $Path -Directory) {
        $info = Join-Path $dir.FullName 'bkupInfo.xml'
        if (Test-Path -LiteralPath $info) {
            $x = ([xml](Get-Content -LiteralPath $info -Raw)).BackupInst
            [PSCustomObject]@{ Id = $x.ID.Trim('{}'); GpoId = $x.GPOGuid.Trim('{}'); DisplayName = $x.GPODisplayName; DomainName = $x.GPODomain
                CreationTime = [datetime]$x.BackupTime; Comment = $x.Comment; Folder = $dir.FullName }
        }
    }
}

function Backup-GPO {
    [CmdletBinding(DefaultParameterSetName = 'Name')]
    param([Parameter(ParameterSetName = 'Name', Mandatory, Position = 0)][string]$Name, [Parameter(ParameterSetName = 'Guid', Mandatory)][string]$Guid,
        [Parameter(ParameterSetName = 'All', Mandatory)][switch]$All, [Parameter(Mandatory)][string]$Path, [string]$Comment, [string]$Domain, [string]$Server)
    if (-not (Test-Path -LiteralPath $Path -PathType Container)) { throw "The backup directory $Path cannot be found." }
    foreach ($gpo in Get-GpoRecords $Domain $Name $Guid -All:$All -Server $Server) {
        $id = [guid]::NewGuid().ToString()
        $folder = New-Item -ItemType Directory -Path (Join-Path $Path "{$id}") -Force
        $time = [datetime]::Now
        $x = [xml]'<BackupInst><GPOGuid/><GPODomain/><GPODisplayName/><ID/><BackupTime/><Comment/></BackupInst>'
        $x.BackupInst.GPOGuid = "{$($gpo.Id)}"; $x.BackupInst.GPODomain = $Domain; $x.BackupInst.GPODisplayName = $gpo.DisplayName
        $x.BackupInst.ID = "{$id}"; $x.BackupInst.BackupTime = $time.ToString('o'); $x.BackupInst.Comment = [string]$Comment
        $x.Save((Join-Path $folder.FullName 'bkupInfo.xml'))
        $gpo | ConvertTo-Json -Depth 5 | Set-Content -LiteralPath (Join-Path $folder.FullName 'gpo.json')
        [PSCustomObject]@{ Id = $id; GpoId = $gpo.Id; DisplayName = $gpo.DisplayName; DomainName = $Domain; CreationTime = $time; BackupDirectory = $Path; Comment = $Comment }
    }
}

function Get-GPOReport {
    [CmdletBinding(DefaultParameterSetName = 'Name')]
    param([Parameter(ParameterSetName = 'Name', Mandatory, Position = 0)][string]$Name, [Parameter(ParameterSetName = 'Guid', Mandatory)][string]$Guid,
        [Parameter(ParameterSetName = 'All', Mandatory)][switch]$All, [Parameter(Mandatory)][ValidateSet('Html', 'Xml')][string]$ReportType,
        [string]$Path, [string]$Domain, [string]$Server)
    $gpos = @(Get-GpoRecords $Domain $Name $Guid -All:$All -Server $Server)
    if ($ReportType -eq 'Xml') {
        $x = [xml]'<GPOs/>'
        foreach ($gpo in $gpos) {
            $e = $x.DocumentElement.AppendChild($x.CreateElement('GPO'))
            foreach ($p in @{ Name = $gpo.DisplayName; Identifier = "{$($gpo.Id)}"; Domain = $Domain; GpoStatus = $gpo.GpoStatus; CreatedTime = $gpo.CreationTime; ModifiedTime = $gpo.ModificationTime }.GetEnumerator()) {
                $e.AppendChild($x.CreateElement($p.Key)).InnerText = [string]$p.Value
            }
            $settings = $e.AppendChild($x.CreateElement('Settings'))
            foreach ($s in $gpo.Settings.PSObject.Properties) { $setting = $settings.AppendChild($x.CreateElement('Setting')); $setting.SetAttribute('Name', $s.Name); $setting.SetAttribute('Value', [string]$s.Value) }
        }
        $report = $x.OuterXml
    } else {
        $enc = { param($t) [System.Net.WebUtility]::HtmlEncode([string]$t) }
        $report = '<html><head><title>Group Policy report</title></head><body>' + (($gpos | ForEach-Object {
            "<h1>$(& $enc $_.DisplayName)</h1><p>Domain: $(& $enc $Domain)<br/>Id: {$($_.Id)}<br/>Status: $(& $enc $_.GpoStatus)<br/>Modified: $(& $enc $_.ModificationTime)</p><table>" +
            (($_.Settings.PSObject.Properties | ForEach-Object { "<tr><td>$(& $enc $_.Name)</td><td>$(& $enc $_.Value)</td></tr>" }) -join '') + '</table>'
        }) -join '') + '</body></html>'
    }
    if (-not $Path) { return $report }
    Set-Content -LiteralPath $Path -Value $report -ErrorAction Stop
}

function Restore-GPO {
    [CmdletBinding(DefaultParameterSetName = 'BackupId')]
    param([Parameter(ParameterSetName = 'BackupId', Mandatory)][string]$BackupId, [Parameter(ParameterSetName = 'Name', Mandatory, Position = 0)][string]$Name,
        [Parameter(ParameterSetName = 'All', Mandatory)][switch]$All, [Parameter(Mandatory)][string]$Path, [string]$Domain, [string]$Server)
    $folder = Get-GpoDomainFolder $Domain $Server
    $backups = @(Get-GpoBackups $Path | Where-Object { $_.DomainName -eq $Domain })
    $chosen = @(switch ($PSCmdlet.ParameterSetName) {
        'BackupId' { $backups | Where-Object { $_.Id -eq $BackupId.Trim('{}') } }
        'Name' { $backups | Where-Object { $_.DisplayName -eq $Name } | Sort-Object -Property CreationTime | Select-Object -Last 1 }
        'All' { $backups | Group-Object -Property GpoId | ForEach-Object { $_.Group | Sort-Object -Property CreationTime | Select-Object -Last 1 } }
    })
    if ($chosen.Count -eq 0) { throw "No backup of $BackupId$Name for the $Domain domain was found in $Path." }
    foreach ($b in $chosen) {
        $gpo = Get-Content -LiteralPath (Join-Path $b.Folder 'gpo.json') -Raw | ConvertFrom-Json
        $gpo | Add-Member -NotePropertyName ModificationTime -NotePropertyValue ([datetime]::Now.ToString('o')) -Force
        $gpo | ConvertTo-Json -Depth 5 | Set-Content -LiteralPath (Join-Path $folder ($gpo.Id + '.json'))
        $gpo
    }
}
