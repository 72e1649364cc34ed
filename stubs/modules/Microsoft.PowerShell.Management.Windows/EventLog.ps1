# Stand-in for the classic event log cmdlets of Windows PowerShell (Get-EventLog, New-EventLog,
# Write-EventLog, Clear-EventLog, Limit-EventLog, Remove-EventLog) over one JSON file per log in
# <state>/eventlogs/<Log>.json:
#   { "Log": "Application", "MaximumKilobytes": 20480, "OverflowAction": "OverwriteOlder",
#     "MinimumRetentionDays": 7,
#     "Sources": [ { "Name": "MyApp", "MessageResourceFile": "", "CategoryResourceFile": "" } ],
#     "Entries": [ { "Index": 1, "EntryType": "Information", "InstanceId": 100, "Source": "MyApp",
#                    "Message": "...", "Category": 0, "TimeGenerated": "2024-01-31T10:00:00",
#                    "UserName": null, "Data": [] } ] }
# Missing entry fields take defaults (EventID = InstanceId, TimeWritten = TimeGenerated, ...).

function Get-EventLogPath([string]$LogName) {
    $folder = Get-StandInFolder 'eventlogs'
    $file = Get-ChildItem -LiteralPath $folder -Filter '*.json' -File | Where-Object { $_.BaseName -eq $LogName } | Select-Object -First 1
    if ($file) { $file.FullName } else { Join-Path $folder ($LogName + '.json') }
}

function Read-EventLogFile([string]$LogName) {
    $path = Get-EventLogPath $LogName
    if (-not (Test-Path -LiteralPath $path)) { return $null }
    $log = Get-Content -LiteralPath $path -Raw | ConvertFrom-Json
    $defaults = [ordered]@{ Log = [System.IO.Path]::GetFileNameWithoutExtension($path); MaximumKilobytes = 20480; OverflowAction = 'OverwriteOlder'; MinimumRetentionDays = 7 }
    foreach ($field in $defaults.Keys) {
        if ($null -eq $log.$field) { $log | Add-Member -NotePropertyName $field -NotePropertyValue $defaults[$field] -Force }
    }
    foreach ($field in 'Sources', 'Entries') {
        $log | Add-Member -NotePropertyName $field -NotePropertyValue @($log.$field | Where-Object { $_ }) -Force
    }
    $log
}

function Get-AllEventLogFiles {
    foreach ($file in Get-ChildItem -LiteralPath (Get-StandInFolder 'eventlogs') -Filter '*.json' -File | Sort-Object BaseName) {
        Read-EventLogFile $file.BaseName
    }
}

function Save-EventLogFile($Log) {
    [PSCustomObject]@{
        Log = $Log.Log; MaximumKilobytes = $Log.MaximumKilobytes; OverflowAction = $Log.OverflowAction
        MinimumRetentionDays = $Log.MinimumRetentionDays; Sources = @($Log.Sources); Entries = @($Log.Entries)
    } | ConvertTo-Json -Depth 6 | Set-Content -LiteralPath (Get-EventLogPath $Log.Log)
}

function Assert-EventLogComputer([string[]]$ComputerName) {
    foreach ($computer in $ComputerName) {
        if (-not (Test-LocalComputer $computer)) { throw 'The network path was not found.' }
    }
}

function ConvertTo-EventLogEntry($Entry, $Log) {
    $generated = if ($Entry.TimeGenerated) { [datetime]$Entry.TimeGenerated } else { [datetime]::MinValue }
    $written = if ($Entry.TimeWritten) { [datetime]$Entry.TimeWritten } else { $generated }
    $instanceId = if ($null -ne $Entry.InstanceId) { [long]$Entry.InstanceId } else { [long]$Entry.EventID }
    $entryType = if ($Entry.EntryType) { [string]$Entry.EntryType } else { 'Information' }
    $category = if ($null -ne $Entry.Category) { [int]$Entry.Category } else { 0 }
    $machine = if ($Entry.MachineName) { $Entry.MachineName } else { [Environment]::MachineName }
    [PSCustomObject]@{
        Index              = [int]$Entry.Index
        EntryType          = $entryType
        InstanceId         = $instanceId
        EventID            = [int]($instanceId -band 0xFFFF)
        Message            = [string]$Entry.Message
        Source             = [string]$Entry.Source
        Category           = if ($category -eq 0) { '(0)' } else { "($category)" }
        CategoryNumber     = [int16]$category
        ReplacementStrings = @(if ($Entry.Message) { [string]$Entry.Message })
        Data               = [byte[]]@($Entry.Data | Where-Object { $null -ne $_ })
        MachineName        = $machine
        TimeGenerated      = $generated
        TimeWritten        = $written
        UserName           = $Entry.UserName
        Container          = $Log.Log
    }
}

function ConvertTo-EventLogObject($Log) {
    $object = [PSCustomObject]@{
        Log                  = $Log.Log
        LogDisplayName       = $Log.Log
        MaximumKilobytes     = [long]$Log.MaximumKilobytes
        OverflowAction       = $Log.OverflowAction
        MinimumRetentionDays = [int]$Log.MinimumRetentionDays
        MachineName          = '.'
    }
    $object | Add-Member -MemberType ScriptProperty -Name Entries -Value {
        $current = Read-EventLogFile $this.Log
        if ($current) { foreach ($e in $current.Entries) { ConvertTo-EventLogEntry $e $current } }
    }
    $object
}

function Write-EventLogError($Cmdlet, [string]$Message, [string]$Id, [string]$Category, $Target) {
    $Cmdlet.WriteError([System.Management.Automation.ErrorRecord]::new(
        [System.InvalidOperationException]::new($Message), $Id, [System.Management.Automation.ErrorCategory]$Category, $Target))
}

function Get-EventLog {
    [CmdletBinding(DefaultParameterSetName = 'LogName')]
    param(
        [Parameter(Position = 0, Mandatory = $true, ParameterSetName = 'LogName')] [Alias('LN')] [string]$LogName,
        [Parameter(ParameterSetName = 'List')] [switch]$List,
        [Alias('Cn')] [string[]]$ComputerName = '.',
        [Parameter(ParameterSetName = 'LogName')] [ValidateRange(0, 2147483647)] [int]$Newest = 2147483647,
        [Parameter(ParameterSetName = 'LogName')] [datetime]$After,
        [Parameter(ParameterSetName = 'LogName')] [datetime]$Before,
        [Parameter(ParameterSetName = 'LogName')] [string[]]$UserName,
        [Parameter(Position = 1, ParameterSetName = 'LogName')] [long[]]$InstanceId,
        [Parameter(ParameterSetName = 'LogName')] [int[]]$Index,
        [Parameter(ParameterSetName = 'LogName')] [Alias('ET')]
        [ValidateSet('Error', 'Information', 'FailureAudit', 'SuccessAudit', 'Warning')] [string[]]$EntryType,
        [Parameter(ParameterSetName = 'LogName')] [Alias('ABO')] [string[]]$Source,
        [Parameter(ParameterSetName = 'LogName')] [Alias('MSG')] [string]$Message
    )
    Assert-EventLogComputer $ComputerName
    if ($List) {
        foreach ($log in Get-AllEventLogFiles) { ConvertTo-EventLogObject $log }
        return
    }
    $log = Read-EventLogFile $LogName
    if (-not $log) {
        Write-EventLogError $PSCmdlet ("The event log '{0}' on computer '{1}' does not exist." -f $LogName, $ComputerName[0]) 'LogNotFound' 'ObjectNotFound' $LogName
        return
    }
    $filtered = @('After', 'Before', 'UserName', 'InstanceId', 'Index', 'EntryType', 'Source', 'Message' | Where-Object { $PSBoundParameters.ContainsKey($_) }).Count -gt 0
    $entries = foreach ($entry in $log.Entries) { ConvertTo-EventLogEntry $entry $log }
    $matched = @(foreach ($entry in $entries | Sort-Object Index -Descending) {
        if ($PSBoundParameters.ContainsKey('After') -and $entry.TimeGenerated -le $After) { continue }
        if ($PSBoundParameters.ContainsKey('Before') -and $entry.TimeGenerated -ge $Before) { continue }
        if ($InstanceId -and $InstanceId -notcontains $entry.InstanceId) { continue }
        if ($Index -and $Index -notcontains $entry.Index) { continue }
        if ($EntryType -and $EntryType -notcontains $entry.EntryType) { continue }
        if ($Message -and $entry.Message -notlike $Message) { continue }
        if ($Source -and -not ($Source | Where-Object { $entry.Source -like $_ })) { continue }
        if ($UserName -and -not ($UserName | Where-Object { $entry.UserName -like $_ })) { continue }
        $entry
    }) | Select-Object -First $Newest
    $matched = @($matched)
    if ($matched.Count -eq 0 -and $filtered) {
        Write-EventLogError $PSCmdlet 'No matches found' 'GetEventLogNoEntriesFound' 'ObjectNotFound' $LogName
        return
    }
    $matched
}

function New-EventLog {
    [CmdletBinding()]
    param(
        [Parameter(Position = 0, Mandatory = $true)] [Alias('LN')] [string]$LogName,
        [Parameter(Position = 1, Mandatory = $true)] [Alias('SRC')] [string[]]$Source,
        [Alias('CN')] [string[]]$ComputerName = '.',
        [Alias('MRF')] [string]$MessageResourceFile,
        [Alias('CRF')] [string]$CategoryResourceFile,
        [Alias('PRF')] [string]$ParameterResourceFile
    )
    Assert-EventLogComputer $ComputerName
    $all = @(Get-AllEventLogFiles)
    $log = Read-EventLogFile $LogName
    if (-not $log) {
        $log = [PSCustomObject]@{ Log = $LogName; MaximumKilobytes = 512; OverflowAction = 'OverwriteOlder'; MinimumRetentionDays = 7; Sources = @(); Entries = @() }
    }
    foreach ($name in $Source) {
        if ($all | Where-Object { $_.Sources.Name -contains $name }) {
            Write-EventLogError $PSCmdlet ('The "{0}" source is already registered on the "{1}" computer.' -f $name, $ComputerName[0]) 'SourceExistInComp' 'InvalidOperation' $name
            continue
        }
        $log.Sources = @($log.Sources) + [PSCustomObject]@{ Name = $name; MessageResourceFile = $MessageResourceFile; CategoryResourceFile = $CategoryResourceFile }
    }
    Save-EventLogFile $log
}

function Write-EventLog {
    [CmdletBinding()]
    param(
        [Parameter(Position = 0, Mandatory = $true)] [Alias('LN')] [string]$LogName,
        [Parameter(Position = 1, Mandatory = $true)] [Alias('SRC')] [string]$Source,
        [Parameter(Position = 3, Mandatory = $true)] [Alias('ID', 'EID')] [ValidateRange(0, 65535)] [int]$EventId,
        [Parameter(Position = 4, Mandatory = $true)] [Alias('MSG')] [ValidateLength(0, 32766)] [string]$Message,
        [Parameter(Position = 2)] [Alias('ET')]
        [ValidateSet('Error', 'Information', 'FailureAudit', 'SuccessAudit', 'Warning')] [string]$EntryType = 'Information',
        [int16]$Category = 1,
        [Alias('RD')] [byte[]]$RawData,
        [Alias('CN')] [string]$ComputerName = '.'
    )
    Assert-EventLogComputer $ComputerName
    $owner = Get-AllEventLogFiles | Where-Object { $_.Sources.Name -contains $Source } | Select-Object -First 1
    if (-not $owner) {
        Write-EventLogError $PSCmdlet ('The source name "{0}" does not exist on computer "{1}".' -f $Source, $ComputerName) 'AccessDenied' 'InvalidOperation' $Source
        return
    }
    if ($owner.Log -ne $LogName) {
        Write-EventLogError $PSCmdlet ("The source '{0}' is not registered in log '{1}'. (It is registered in log '{2}'.)" -f $Source, $LogName, $owner.Log) 'SourceNotInLog' 'InvalidOperation' $Source
        return
    }
    $now = [datetime]::Now.ToString('o')
    $last = @($owner.Entries | ForEach-Object { [int]$_.Index } | Sort-Object -Descending)
    $owner.Entries = @($owner.Entries) + [PSCustomObject]@{
        Index = $(if ($last.Count) { $last[0] + 1 } else { 1 }); EntryType = $EntryType; InstanceId = $EventId; Source = $Source
        Message = $Message; Category = [int]$Category; TimeGenerated = $now; TimeWritten = $now; UserName = $null
        Data = @($RawData | Where-Object { $null -ne $_ } | ForEach-Object { [int]$_ })
    }
    Save-EventLogFile $owner
}

function Clear-EventLog {
    [CmdletBinding()]
    param(
        [Parameter(Position = 0, Mandatory = $true)] [Alias('LN')] [string[]]$LogName,
        [Alias('Cn')] [string[]]$ComputerName = '.'
    )
    Assert-EventLogComputer $ComputerName
    foreach ($name in $LogName) {
        $log = Read-EventLogFile $name
        if (-not $log) {
            Write-EventLogError $PSCmdlet ('The Log name "{0}" does not exist in the computer "{1}".' -f $name, $ComputerName[0]) 'LogDoesNotExist' 'InvalidOperation' $name
            continue
        }
        $log.Entries = @()
        Save-EventLogFile $log
    }
}

function Limit-EventLog {
    [CmdletBinding()]
    param(
        [Parameter(Position = 0, Mandatory = $true)] [Alias('LN')] [string[]]$LogName,
        [Alias('CN')] [string[]]$ComputerName = '.',
        [Alias('RD')] [ValidateRange(1, 365)] [int]$RetentionDays,
        [Alias('OFA')] [ValidateSet('OverwriteOlder', 'OverwriteAsNeeded', 'DoNotOverwrite')] [string]$OverflowAction,
        [Alias('MSize')] [ValidateRange(65536, 4294901760)] [long]$MaximumSize
    )
    Assert-EventLogComputer $ComputerName
    if ($PSBoundParameters.ContainsKey('RetentionDays') -and $OverflowAction -and $OverflowAction -ne 'OverwriteOlder') {
        throw 'RetentionDays can be set only with the OverwriteOlder overflow action.'
    }
    foreach ($name in $LogName) {
        $log = Read-EventLogFile $name
        if (-not $log) {
            Write-EventLogError $PSCmdlet ('The Log name "{0}" does not exist in the computer "{1}".' -f $name, $ComputerName[0]) 'LogDoesNotExist' 'InvalidOperation' $name
            continue
        }
        if ($OverflowAction) { $log.OverflowAction = $OverflowAction }
        if ($PSBoundParameters.ContainsKey('RetentionDays')) { $log.OverflowAction = 'OverwriteOlder'; $log.MinimumRetentionDays = $RetentionDays }
        elseif ($OverflowAction -eq 'OverwriteAsNeeded') { $log.MinimumRetentionDays = 0 }
        elseif ($OverflowAction -eq 'DoNotOverwrite') { $log.MinimumRetentionDays = -1 }
        if ($PSBoundParameters.ContainsKey('MaximumSize')) { $log.MaximumKilobytes = [long]($MaximumSize / 1024) }
        Save-EventLogFile $log
    }
}

function Remove-EventLog {
    [CmdletBinding()]
    param(
        [Parameter(Position = 0, Mandatory = $true, ParameterSetName = 'Default')] [Alias('LN')] [string[]]$LogName,
        [Parameter(Mandatory = $true, ParameterSetName = 'Source')] [Alias('SRC')] [string[]]$Source,
        [Alias('CN')] [string[]]$ComputerName = '.'
    )
    Assert-EventLogComputer $ComputerName
    foreach ($name in $LogName) {
        $log = Read-EventLogFile $name
        if (-not $log) {
            Write-EventLogError $PSCmdlet ('The event log "{0}" on computer "{1}" does not exist.' -f $name, $ComputerName[0]) 'LogDoesNotExist' 'InvalidOperation' $name
            continue
        }
        Remove-Item -LiteralPath (Get-EventLogPath $log.Log)
    }
    foreach ($name in $Source) {
        $log = Get-AllEventLogFiles | Where-Object { $_.Sources.Name -contains $name } | Select-Object -First 1
        if (-not $log) {
            Write-EventLogError $PSCmdlet ('The source "{0}" is not registered on the "{1}" computer.' -f $name, $ComputerName[0]) 'SourceDoesNotExist' 'InvalidOperation' $name
            continue
        }
        $log.Sources = @($log.Sources | Where-Object { $_.Name -ne $name })
        Save-EventLogFile $log
    }
}
