# Stand-in for the Windows service cmdlets (Get-Service, Start-Service, Stop-Service,
# Restart-Service, Set-Service) over one JSON file per service in <state>/services/<Name>.json:
#   { "Name": "Spooler", "DisplayName": "Print Spooler", "Status": "Running|Stopped",
#     "StartType": "Automatic|Manual|Disabled", "BinaryPathName": "...", "UserName": "LocalSystem",
#     "Description": "...", "ServicesDependedOn": [ "RPCSS" ] }
# Service names are matched without regard to case, as the service control manager does.

function Get-ServiceRecords {
    foreach ($file in Get-ChildItem -LiteralPath (Get-StandInFolder 'services') -Filter '*.json' -File) {
        $record = Get-Content -LiteralPath $file.FullName -Raw | ConvertFrom-Json
        if (-not $record.Name) { $record | Add-Member -NotePropertyName Name -NotePropertyValue $file.BaseName -Force }
        foreach ($field in 'DisplayName', 'Status', 'StartType', 'BinaryPathName', 'UserName', 'Description', 'ServicesDependedOn') {
            if ($null -eq $record.$field) {
                $default = switch ($field) { 'DisplayName' { $record.Name } 'Status' { 'Stopped' } 'StartType' { 'Manual' } 'ServicesDependedOn' { ,@() } default { '' } }
                $record | Add-Member -NotePropertyName $field -NotePropertyValue $default -Force
            }
        }
        $record | Add-Member -NotePropertyName FilePath -NotePropertyValue $file.FullName -Force
        $record
    }
}

function Find-ServiceRecord([string]$Name) {
    Get-ServiceRecords | Where-Object { $_.Name -eq $Name } | Select-Object -First 1
}

function Save-ServiceRecord($Record) {
    $path = $Record.FilePath
    if (-not $path) { $path = Join-Path (Get-StandInFolder 'services') ($Record.Name + '.json') }
    $Record | Select-Object -Property * -ExcludeProperty FilePath | ConvertTo-Json -Depth 5 | Set-Content -LiteralPath $path
}

function ConvertTo-ServiceObject($Record) {
    $service = [PSCustomObject]@{
        Name           = $Record.Name
        ServiceName    = $Record.Name
        DisplayName    = $Record.DisplayName
        Status         = $Record.Status
        StartType      = $Record.StartType
        BinaryPathName = $Record.BinaryPathName
        UserName       = $Record.UserName
        Description    = $Record.Description
        MachineName    = '.'
        CanStop        = $Record.Status -eq 'Running'
    }
    # Filled when read, as the ServiceController properties are.
    $service | Add-Member -MemberType ScriptProperty -Name ServicesDependedOn -Value {
        foreach ($n in (Find-ServiceRecord $this.Name).ServicesDependedOn) { $r = Find-ServiceRecord $n; if ($r) { ConvertTo-ServiceObject $r } }
    }
    $service | Add-Member -MemberType ScriptProperty -Name DependentServices -Value {
        Get-ServiceRecords | Where-Object { $_.ServicesDependedOn -contains $this.Name } | ForEach-Object { ConvertTo-ServiceObject $_ }
    }
    $service | Add-Member -MemberType AliasProperty -Name RequiredServices -Value ServicesDependedOn
    $service
}

function Assert-ServiceComputer([string[]]$ComputerName) {
    foreach ($computer in $ComputerName) {
        if (-not (Test-LocalComputer $computer)) {
            throw "Cannot open Service Control Manager on computer '$computer'. This operation might require other privileges."
        }
    }
}

function Resolve-ServiceRecord([string]$Name, $Cmdlet) {
    $record = Find-ServiceRecord $Name
    if (-not $record) {
        $Cmdlet.WriteError([System.Management.Automation.ErrorRecord]::new(
            [System.InvalidOperationException]::new("Cannot find any service with service name '$Name'."),
            'NoServiceFoundForGivenName', [System.Management.Automation.ErrorCategory]::ObjectNotFound, $Name))
    }
    $record
}

function Write-ServiceError($Cmdlet, $ErrorRecord, [string]$Id, [string]$Name) {
    $Cmdlet.WriteError([System.Management.Automation.ErrorRecord]::new($ErrorRecord.Exception, $Id,
        [System.Management.Automation.ErrorCategory]::OpenError, $Name))
}

function Start-ServiceRecord($Record) {
    if ($Record.Status -eq 'Running') { return }
    if ($Record.StartType -eq 'Disabled') {
        throw ("Service '{0} ({1})' cannot be started due to the following error: Cannot start service {1} on computer '.'." -f $Record.DisplayName, $Record.Name)
    }
    foreach ($n in $Record.ServicesDependedOn) {
        $required = Find-ServiceRecord $n
        if (-not $required) { throw ("Service '{0} ({1})' cannot be started: the service {2} it depends on does not exist." -f $Record.DisplayName, $Record.Name, $n) }
        Start-ServiceRecord $required
    }
    $Record.Status = 'Running'
    Save-ServiceRecord $Record
}

function Stop-ServiceRecord($Record, [bool]$Force) {
    if ($Record.Status -eq 'Stopped') { return }
    $running = @(Get-ServiceRecords | Where-Object { $_.ServicesDependedOn -contains $Record.Name -and $_.Status -ne 'Stopped' })
    if ($running.Count -gt 0 -and -not $Force) {
        throw ("Cannot stop service '{0} ({1})' because it has dependent services. It can only be stopped if the Force flag is set." -f $Record.DisplayName, $Record.Name)
    }
    foreach ($dependent in $running) { Stop-ServiceRecord $dependent $true }
    $Record.Status = 'Stopped'
    Save-ServiceRecord $Record
}

function Get-Service {
    [CmdletBinding()]
    param(
        [Parameter(Position = 0, ValueFromPipeline = $true, ValueFromPipelineByPropertyName = $true)]
        [Alias('ServiceName')] [string[]]$Name = '*',
        [Alias('Cn')] [string[]]$ComputerName = '.',
        [Alias('DS')] [switch]$DependentServices,
        [Alias('SDO', 'ServicesDependedOn')] [switch]$RequiredServices
    )
    process {
        Assert-ServiceComputer $ComputerName
        foreach ($n in $Name) {
            if ([System.Management.Automation.WildcardPattern]::ContainsWildcardCharacters($n)) {
                $records = @(Get-ServiceRecords | Where-Object { $_.Name -like $n } | Sort-Object Name)
            } else {
                $records = @(Resolve-ServiceRecord $n $PSCmdlet)
            }
            foreach ($record in $records) {
                $service = ConvertTo-ServiceObject $record
                if ($DependentServices) { $service.DependentServices }
                if ($RequiredServices) { $service.ServicesDependedOn }
                if (-not $DependentServices -and -not $RequiredServices) { $service }
            }
        }
    }
}

function Start-Service {
    [CmdletBinding()]
    param(
        [Parameter(Position = 0, Mandatory = $true, ValueFromPipelineByPropertyName = $true)]
        [Alias('ServiceName')] [string[]]$Name,
        [switch]$PassThru
    )
    process {
        foreach ($n in $Name) {
            $record = Resolve-ServiceRecord $n $PSCmdlet
            if (-not $record) { continue }
            try { Start-ServiceRecord $record } catch { Write-ServiceError $PSCmdlet $_ 'CouldNotStartService' $n; continue }
            if ($PassThru) { ConvertTo-ServiceObject (Find-ServiceRecord $n) }
        }
    }
}

function Stop-Service {
    [CmdletBinding()]
    param(
        [Parameter(Position = 0, Mandatory = $true, ValueFromPipelineByPropertyName = $true)]
        [Alias('ServiceName')] [string[]]$Name,
        [switch]$Force,
        [switch]$PassThru
    )
    process {
        foreach ($n in $Name) {
            $record = Resolve-ServiceRecord $n $PSCmdlet
            if (-not $record) { continue }
            try { Stop-ServiceRecord $record $Force.IsPresent } catch { Write-ServiceError $PSCmdlet $_ 'CouldNotStopService' $n; continue }
            if ($PassThru) { ConvertTo-ServiceObject (Find-ServiceRecord $n) }
        }
    }
}

function Restart-Service {
    [CmdletBinding()]
    param(
        [Parameter(Position = 0, Mandatory = $true, ValueFromPipelineByPropertyName = $true)]
        [Alias('ServiceName')] [string[]]$Name,
        [switch]$Force,
        [switch]$PassThru
    )
    process {
        foreach ($n in $Name) {
            $record = Resolve-ServiceRecord $n $PSCmdlet
            if (-not $record) { continue }
            try { Stop-ServiceRecord $record $Force.IsPresent } catch { Write-ServiceError $PSCmdlet $_ 'CouldNotStopService' $n; continue }
            try { Start-ServiceRecord (Find-ServiceRecord $n) } catch { Write-ServiceError $PSCmdlet $_ 'CouldNotStartService' $n; continue }
            if ($PassThru) { ConvertTo-ServiceObject (Find-ServiceRecord $n) }
        }
    }
}

function Set-Service {
    [CmdletBinding()]
    param(
        [Parameter(Position = 0, Mandatory = $true, ValueFromPipelineByPropertyName = $true)]
        [Alias('ServiceName', 'SN')] [string]$Name,
        [Alias('StartMode', 'SM', 'ST')]
        [ValidateSet('Automatic', 'AutomaticDelayedStart', 'Manual', 'Disabled')] [string]$StartupType,
        [System.Management.Automation.PSCredential]$Credential,
        [string]$DisplayName,
        [string]$Description,
        [switch]$PassThru
    )
    process {
        $record = Resolve-ServiceRecord $Name $PSCmdlet
        if (-not $record) { return }
        if ($StartupType) { $record.StartType = $StartupType }
        if ($Credential) { $record.UserName = $Credential.UserName }
        if ($DisplayName) { $record.DisplayName = $DisplayName }
        if ($Description) { $record.Description = $Description }
        Save-ServiceRecord $record
        if ($PassThru) { ConvertTo-ServiceObject (Find-ServiceRecord $Name) }
    }
}
