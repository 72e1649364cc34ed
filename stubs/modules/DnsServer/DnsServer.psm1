# Stand-in for the DnsServer cmdlets over files under <state>/dnsserver, where <state> is
# $env:PEE_STANDIN_STATE (default: pee-standin in the system temp folder):
#   zones/<ZoneName>.json  { "ZoneName": "contoso.com", "ZoneType": "Primary", "IsDsIntegrated": true,
#                            "IsReverseLookupZone": false, "Aging": false,
#                            "Records": [ { "HostName": "www", "RecordType": "A", "IPv4Address": "10.0.0.5" },
#                                         { "HostName": "@", "RecordType": "MX", "MailExchange": "mail.contoso.com.",
#                                           "Preference": 10 } ] }
#   server.json            { "ScavengingState": true, "ScavengingInterval": "7.00:00:00",
#                            "RefreshInterval": "7.00:00:00", "NoRefreshInterval": "7.00:00:00" }
# The server is this computer: any other ComputerName cannot be reached. Names match without
# regard to case, as in DNS.

function Get-DnsFolder {
    $root = $env:PEE_STANDIN_STATE
    if ([string]::IsNullOrEmpty($root)) { $root = Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }
    $folder = Join-Path $root 'dnsserver'
    if (-not (Test-Path -LiteralPath (Join-Path $folder 'zones'))) { New-Item -ItemType Directory -Path (Join-Path $folder 'zones') -Force | Out-Null }
    $folder
}

function Assert-DnsServer([string]$ComputerName) {
    if ($ComputerName -and @('.', 'localhost', '127.0.0.1', '::1', [Environment]::MachineName) -notcontains $ComputerName) {
        throw "Failed to connect to server $ComputerName."
    }
}

function Get-DnsZoneRecord([string]$ZoneName, [string]$ComputerName) {
    Assert-DnsServer $ComputerName
    $file = Get-ChildItem -LiteralPath (Join-Path (Get-DnsFolder) 'zones') -Filter '*.json' -File | Where-Object { $_.BaseName -eq $ZoneName.TrimEnd('.') }
    if (-not $file) { throw "Failed to get the zone information for $ZoneName on server $(if ($ComputerName) { $ComputerName } else { [Environment]::MachineName })." }
    $zone = Get-Content -LiteralPath $file.FullName -Raw | ConvertFrom-Json
    $zone | Add-Member -NotePropertyName Records -NotePropertyValue @($zone.Records | Where-Object { $null -ne $_ }) -Force
    $zone | Add-Member -NotePropertyName FilePath -NotePropertyValue $file.FullName
    $zone
}

function Save-DnsZone($Zone) {
    $Zone | Select-Object -Property * -ExcludeProperty FilePath | ConvertTo-Json -Depth 5 | Set-Content -LiteralPath $Zone.FilePath
}

function ConvertTo-DnsRecord($Record) {
    $data = if ($Record.RecordType -eq 'MX') { [PSCustomObject]@{ MailExchange = $Record.MailExchange; Preference = [uint16]$Record.Preference } }
            else { [PSCustomObject]@{ IPv4Address = $Record.IPv4Address } }
    [PSCustomObject]@{ HostName = $Record.HostName; RecordType = $Record.RecordType; RecordClass = 'IN'; RecordData = $data
        TimeToLive = [timespan]$(if ($Record.TimeToLive) { $Record.TimeToLive } else { '01:00:00' }); Timestamp = $Record.Timestamp }
}

function Add-DnsRecord([string]$ZoneName, [string]$ComputerName, $Record, [string]$Data) {
    $zone = Get-DnsZoneRecord $ZoneName $ComputerName
    if ($zone.Records | Where-Object { $_.HostName -eq $Record.HostName -and $_.RecordType -eq $Record.RecordType -and $_.IPv4Address -eq $Record.IPv4Address -and $_.MailExchange -eq $Record.MailExchange }) {
        throw "Failed to create resource record $($Record.HostName) in zone $ZoneName on server $(if ($ComputerName) { $ComputerName } else { [Environment]::MachineName }): the record $Data already exists."
    }
    $zone.Records = @($zone.Records) + $Record
    Save-DnsZone $zone
}

function Get-DnsServerZone {
    [CmdletBinding()]
    param([Parameter(Position = 0)][string[]]$Name, [string]$ComputerName)
    Assert-DnsServer $ComputerName
    $zones = foreach ($file in Get-ChildItem -LiteralPath (Join-Path (Get-DnsFolder) 'zones') -Filter '*.json' -File) { Get-DnsZoneRecord $file.BaseName $ComputerName }
    if ($Name) { $zones = foreach ($n in $Name) { Get-DnsZoneRecord $n $ComputerName } }
    $zones | ForEach-Object { [PSCustomObject]@{ ZoneName = $_.ZoneName; ZoneType = $_.ZoneType; IsDsIntegrated = [bool]$_.IsDsIntegrated
        IsReverseLookupZone = [bool]$_.IsReverseLookupZone; IsAutoCreated = $false; Aging = [bool]$_.Aging } }
}

function Get-DnsServerResourceRecord {
    [CmdletBinding()]
    param([Parameter(Mandatory, Position = 0)][string]$ZoneName, [Parameter(Position = 1)][string]$Name, [string]$RRType, [string]$ComputerName)
    $zone = Get-DnsZoneRecord $ZoneName $ComputerName
    $found = @($zone.Records | Where-Object { (-not $Name -or $_.HostName -eq $Name) -and (-not $RRType -or $_.RecordType -eq $RRType) })
    if ($Name -and $found.Count -eq 0) { throw "Failed to get $Name record in $ZoneName zone on $(if ($ComputerName) { $ComputerName } else { [Environment]::MachineName }) server." }
    $found | ForEach-Object { ConvertTo-DnsRecord $_ }
}

function Add-DnsServerResourceRecordA {
    [CmdletBinding()]
    param([Parameter(Mandatory)][string]$ZoneName, [Parameter(Mandatory)][string]$Name, [Parameter(Mandatory)][ipaddress[]]$IPv4Address,
        [timespan]$TimeToLive = '01:00:00', [switch]$AgeRecord, [switch]$PassThru, [string]$ComputerName)
    foreach ($ip in $IPv4Address) {
        $record = [PSCustomObject]@{ HostName = $Name; RecordType = 'A'; IPv4Address = $ip.ToString(); TimeToLive = $TimeToLive.ToString()
            Timestamp = $(if ($AgeRecord) { [datetime]::UtcNow.ToString('o') } else { $null }) }
        Add-DnsRecord $ZoneName $ComputerName $record $ip
        if ($PassThru) { ConvertTo-DnsRecord $record }
    }
}

function Add-DnsServerResourceRecordMX {
    [CmdletBinding()]
    param([Parameter(Mandatory)][string]$ZoneName, [Parameter(Mandatory)][string]$Name, [Parameter(Mandatory)][string]$MailExchange,
        [Parameter(Mandatory)][uint16]$Preference, [timespan]$TimeToLive = '01:00:00', [switch]$PassThru, [string]$ComputerName)
    $record = [PSCustomObject]@{ HostName = $Name; RecordType = 'MX'; MailExchange = $MailExchange.TrimEnd('.') + '.'; Preference = $Preference
        TimeToLive = $TimeToLive.ToString() }
    Add-DnsRecord $ZoneName $ComputerName $record $MailExchange
    if ($PassThru) { ConvertTo-DnsRecord $record }
}

# Removes the records of InputObject, or those of the type RRType named Name (with the data
# RecordData when given).
function Remove-DnsServerResourceRecord {
    [CmdletBinding(SupportsShouldProcess, ConfirmImpact = 'High')]
    param([Parameter(Mandatory)][string]$ZoneName, [Parameter(ValueFromPipeline)]$InputObject, [string]$RRType, [string]$Name, [string]$RecordData,
        [switch]$Force, [string]$ComputerName)
    process {
        $zone = Get-DnsZoneRecord $ZoneName $ComputerName
        if ($InputObject) { $RRType = $InputObject.RecordType; $Name = $InputObject.HostName; $RecordData = [string]$InputObject.RecordData.IPv4Address + $InputObject.RecordData.MailExchange }
        $data = $RecordData.TrimEnd('.')
        $matching = { param($r) $r.HostName -eq $Name -and $r.RecordType -eq $RRType -and (-not $data -or $r.IPv4Address -eq $data -or ([string]$r.MailExchange).TrimEnd('.') -eq $data) }
        $gone = @($zone.Records | Where-Object { & $matching $_ })
        if ($gone.Count -eq 0) { throw "Failed to get $Name record in $ZoneName zone on $(if ($ComputerName) { $ComputerName } else { [Environment]::MachineName }) server." }
        if ($Force -or $PSCmdlet.ShouldProcess("$Name in $ZoneName", 'Remove')) {
            $zone.Records = @($zone.Records | Where-Object { -not (& $matching $_) })
            Save-DnsZone $zone
        }
    }
}

# Sets the server's scavenging settings; with ApplyOnAllZones, aging of every zone follows
# ScavengingState.
function Set-DnsServerScavenging {
    [CmdletBinding()]
    param([System.Nullable[bool]]$ScavengingState, [System.Nullable[timespan]]$ScavengingInterval, [System.Nullable[timespan]]$RefreshInterval,
        [System.Nullable[timespan]]$NoRefreshInterval, [switch]$ApplyOnAllZones, [switch]$PassThru, [string]$ComputerName)
    Assert-DnsServer $ComputerName
    $path = Join-Path (Get-DnsFolder) 'server.json'
    $server = if (Test-Path -LiteralPath $path) { Get-Content -LiteralPath $path -Raw | ConvertFrom-Json } else {
        [PSCustomObject]@{ ScavengingState = $false; ScavengingInterval = '00:00:00'; RefreshInterval = '7.00:00:00'; NoRefreshInterval = '7.00:00:00' } }
    if ($null -ne $ScavengingState) { $server.ScavengingState = $ScavengingState }
    foreach ($n in 'ScavengingInterval', 'RefreshInterval', 'NoRefreshInterval') {
        $v = Get-Variable -Name $n -ValueOnly
        if ($null -ne $v) { $server.$n = $v.ToString() }
    }
    $server | ConvertTo-Json | Set-Content -LiteralPath $path
    if ($ApplyOnAllZones) {
        foreach ($file in Get-ChildItem -LiteralPath (Join-Path (Get-DnsFolder) 'zones') -Filter '*.json' -File) {
            $zone = Get-DnsZoneRecord $file.BaseName $ComputerName
            $zone | Add-Member -NotePropertyName Aging -NotePropertyValue ([bool]$server.ScavengingState) -Force
            Save-DnsZone $zone
        }
    }
    if ($PassThru) { $server }
}
