# Stand-in for the SharePoint snap-in's cmdlets over one file, <state>/sharepoint/farm.json, where
# <state> is $env:PEE_STANDIN_STATE (default: pee-standin in the system temp folder):
#   { "WebApplications": [ { "Url": "http://sp", "ManagedPaths": [ { "Name": "sites", "Type": "WildcardInclusion" } ] } ],
#     "ContentDatabases": [ { "Name": "WSS_Content", "WebApplication": "http://sp" } ],
#     "Sites": [ { "Url": "http://sp/sites/team", "ContentDatabase": "WSS_Content", "Title": "Team",
#                  "Groups": [ "Team Members" ],
#                  "Users": [ { "UserLogin": "CONTOSO\\ann", "DisplayName": "Ann", "Email": "...", "Groups": [ "Team Members" ] } ],
#                  "Lists": [ { "Title": "Tasks", "Url": "Lists/Tasks", "Items": [ "Plan" ] } ] } ] }
# A site collection is one web (its root web) at its Url. Backups and exports are real files
# holding the site's (or one list's) state as JSON. URLs and names are matched without regard to case.

function Get-FarmFile {
    $root = $env:PEE_STANDIN_STATE
    if ([string]::IsNullOrEmpty($root)) { $root = Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }
    Join-Path $root 'sharepoint/farm.json'
}

function Read-Farm {
    $file = Get-FarmFile
    if (-not (Test-Path -LiteralPath $file)) { throw 'Cannot access the local farm. Verify that the local farm is properly configured, currently available, and that you have the appropriate permissions to access the database before trying again.' }
    $farm = Get-Content -LiteralPath $file -Raw | ConvertFrom-Json
    foreach ($list in 'WebApplications', 'ContentDatabases', 'Sites') { $farm | Add-Member -NotePropertyName $list -NotePropertyValue @($farm.$list | Where-Object { $_ }) -Force }
    $farm
}

function Save-Farm($Farm) {
    $Farm | ConvertTo-Json -Depth 10 | Set-Content -LiteralPath (Get-FarmFile)
}

function Find-Site($Farm, [string]$Url, [string]$Kind = 'SPSite') {
    $site = $Farm.Sites | Where-Object { $_.Url.TrimEnd('/') -eq $Url.TrimEnd('/') } | Select-Object -First 1
    if (-not $site) { throw "Cannot find an $Kind object with Id or Url: $Url." }
    $site
}

function Find-ContentDatabase($Farm, [string]$Name) {
    $database = $Farm.ContentDatabases | Where-Object { $_.Name -eq $Name } | Select-Object -First 1
    if (-not $database) { throw "Cannot find an SPContentDatabase object with Id or Name: $Name." }
    $database
}

function Find-WebApplication($Farm, [string]$Url) {
    $found = $Farm.WebApplications | Where-Object { ($Url.TrimEnd('/') + '/').StartsWith($_.Url.TrimEnd('/') + '/', 'OrdinalIgnoreCase') } | Select-Object -First 1
    if (-not $found) { throw "Cannot find an SPWebApplication object that contains the following Id or Url: $Url." }
    $found
}

function ConvertTo-SPUser($User) {
    [PSCustomObject]@{ UserLogin = $User.UserLogin; DisplayName = $User.DisplayName; Email = $User.Email; Groups = @($User.Groups) }
}

function New-SPUser {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true)][string]$UserAlias, [Parameter(Mandatory = $true)][string]$Web,
        [string]$DisplayName, [string]$Email, [string]$Group)
    $farm = Read-Farm
    $site = Find-Site $farm $Web 'SPWeb'
    if ($Group -and -not ($site.Groups -contains $Group)) { throw "Group cannot be found." }
    $user = $site.Users | Where-Object { $_.UserLogin -eq $UserAlias } | Select-Object -First 1
    if (-not $user) {
        $user = [PSCustomObject]@{ UserLogin = $UserAlias; DisplayName = $UserAlias; Email = ''; Groups = @() }
        $site.Users = @($site.Users | Where-Object { $_ }) + $user
    }
    if ($DisplayName) { $user.DisplayName = $DisplayName }
    if ($Email) { $user.Email = $Email }
    if ($Group -and -not ($user.Groups -contains $Group)) { $user.Groups = @($user.Groups | Where-Object { $_ }) + $Group }
    Save-Farm $farm
    ConvertTo-SPUser $user
}

function Remove-SPUser {
    [CmdletBinding(SupportsShouldProcess = $true, ConfirmImpact = 'High')]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity, [Parameter(Mandatory = $true)][string]$Web)
    $farm = Read-Farm
    $site = Find-Site $farm $Web 'SPWeb'
    if (-not ($site.Users | Where-Object { $_.UserLogin -eq $Identity })) { throw "The user $Identity could not be found in the web $Web." }
    if ($PSCmdlet.ShouldProcess($Identity, 'Remove-SPUser')) {
        $site.Users = @($site.Users | Where-Object { $_.UserLogin -ne $Identity })
        Save-Farm $farm
    }
}

function Backup-SPSite {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity, [Parameter(Mandatory = $true)][string]$Path, [switch]$Force)
    $site = Find-Site (Read-Farm) $Identity
    if ((Test-Path -LiteralPath $Path) -and -not $Force) { throw "The file $Path already exists." }
    $site | ConvertTo-Json -Depth 10 | Set-Content -LiteralPath $Path
}

# Puts the site held by the backup file at Identity; a site already there is replaced only with
# Force. It goes into the content database of the site it replaces, else into the one it was
# backed up from when the web application has it, else into the web application's first.
function Restore-SPSite {
    [CmdletBinding(SupportsShouldProcess = $true, ConfirmImpact = 'High')]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity, [Parameter(Mandatory = $true)][string]$Path, [switch]$Force)
    $farm = Read-Farm
    $webApplication = Find-WebApplication $farm $Identity
    if (-not (Test-Path -LiteralPath $Path)) { throw "The backup file $Path does not exist." }
    $site = Get-Content -LiteralPath $Path -Raw | ConvertFrom-Json
    $databases = @($farm.ContentDatabases | Where-Object { $_.WebApplication -eq $webApplication.Url })
    $existing = $farm.Sites | Where-Object { $_.Url.TrimEnd('/') -eq $Identity.TrimEnd('/') } | Select-Object -First 1
    if ($existing) {
        if (-not $Force) { throw "Another site already exists at $Identity. Delete this site before attempting to create a new site with the same URL, choose a new URL, or create a new inclusion at the path you originally specified." }
        $site.ContentDatabase = $existing.ContentDatabase
    } elseif (-not ($databases | Where-Object { $_.Name -eq $site.ContentDatabase })) {
        if (-not $databases) { throw "The web application $($webApplication.Url) has no content database." }
        $site.ContentDatabase = $databases[0].Name
    }
    if ($PSCmdlet.ShouldProcess($Identity, 'Restore-SPSite')) {
        $site.Url = $Identity
        $farm.Sites = @($farm.Sites | Where-Object { $_ -ne $existing }) + $site
        Save-Farm $farm
    }
}

# Writes the web's lists, or only the list at ItemUrl, to the export file Path.
function Export-SPWeb {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity, [Parameter(Mandatory = $true)][string]$Path,
        [string]$ItemUrl, [switch]$Force)
    $site = Find-Site (Read-Farm) $Identity 'SPWeb'
    $lists = @($site.Lists | Where-Object { $_ })
    if ($ItemUrl) {
        $lists = @($lists | Where-Object { $_.Url -eq $ItemUrl.Trim('/') })
        if (-not $lists) { throw "The URL '$ItemUrl' is invalid. It may refer to a nonexistent file or folder, or refer to a valid file or folder that is not in the current Web." }
    }
    if ((Test-Path -LiteralPath $Path) -and -not $Force) { throw "The file $Path already exists." }
    [PSCustomObject]@{ Web = $site.Url; ItemUrl = $ItemUrl; Lists = $lists } | ConvertTo-Json -Depth 10 | Set-Content -LiteralPath $Path
}

# Brings the lists of the export file Path into the web. A list the web already has is replaced
# (Overwrite), left as it is (Ignore) or gets the items it lacks (Append, the default).
function Import-SPWeb {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity, [Parameter(Mandatory = $true)][string]$Path,
        [ValidateSet('Append', 'Overwrite', 'Ignore')][string]$UpdateVersions = 'Append')
    $farm = Read-Farm
    $site = Find-Site $farm $Identity 'SPWeb'
    if (-not (Test-Path -LiteralPath $Path)) { throw "The export file $Path does not exist." }
    $package = Get-Content -LiteralPath $Path -Raw | ConvertFrom-Json
    $lists = @($site.Lists | Where-Object { $_ })
    foreach ($list in @($package.Lists | Where-Object { $_ })) {
        $current = $lists | Where-Object { $_.Url -eq $list.Url } | Select-Object -First 1
        if (-not $current) { $lists += $list }
        elseif ($UpdateVersions -eq 'Overwrite') { $lists = @($lists | Where-Object { $_ -ne $current }) + $list }
        elseif ($UpdateVersions -eq 'Append') { $current.Items = @(@($current.Items) + @($list.Items) | Where-Object { $_ } | Select-Object -Unique) }
    }
    $site | Add-Member -NotePropertyName Lists -NotePropertyValue $lists -Force
    Save-Farm $farm
}

function Get-SPManagedPath {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true)][string]$WebApplication, [Parameter(Position = 0)][string]$Identity)
    $found = Find-WebApplication (Read-Farm) $WebApplication
    foreach ($path in @($found.ManagedPaths | Where-Object { $_ })) {
        if (-not $Identity -or $path.Name -eq $Identity) { [PSCustomObject]@{ Name = $path.Name; Type = $path.Type } }
    }
}

function Move-SPSite {
    [CmdletBinding(SupportsShouldProcess = $true, ConfirmImpact = 'High')]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity, [Parameter(Mandatory = $true)][string]$DestinationDatabase)
    $farm = Read-Farm
    $site = Find-Site $farm $Identity
    $database = Find-ContentDatabase $farm $DestinationDatabase
    if ($database.WebApplication -ne (Find-WebApplication $farm $site.Url).Url) { throw "The content database $DestinationDatabase does not belong to the web application of $Identity." }
    if ($PSCmdlet.ShouldProcess($Identity, 'Move-SPSite')) {
        $site.ContentDatabase = $database.Name
        Save-Farm $farm
    }
}

# Removes the content database and with it the site collections it holds.
function Remove-SPContentDatabase {
    [CmdletBinding(SupportsShouldProcess = $true, ConfirmImpact = 'High')]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Identity, [switch]$Force)
    $farm = Read-Farm
    $database = Find-ContentDatabase $farm $Identity
    if ($PSCmdlet.ShouldProcess($Identity, 'Remove-SPContentDatabase')) {
        $farm.ContentDatabases = @($farm.ContentDatabases | Where-Object { $_ -ne $database })
        $farm.Sites = @($farm.Sites | Where-Object { $_.ContentDatabase -ne $database.Name })
        Save-Farm $farm
    }
}
