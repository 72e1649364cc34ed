# Stand-in for the System Restore cmdlets of Windows PowerShell (Checkpoint-Computer,
# Enable-ComputerRestore, Disable-ComputerRestore, Restore-Computer) over <state>/restore.json:
#   { "Drives": [ "C:\\" ],
#     "RestorePoints": [ { "SequenceNumber": 1, "Description": "...", "RestorePointType": "MODIFY_SETTINGS",
#                          "CreationTime": "2024-01-31T10:00:00" } ],
#     "Restores": [ { "SequenceNumber": 1, "Time": "..." } ] }
# Drives lists the drives with System Restore turned on. Restore-Computer records the restore it
# was asked for and restarts nothing.

function Read-RestoreState {
    $file = Join-Path (Get-StandInFolder '') 'restore.json'
    $stored = if (Test-Path -LiteralPath $file) { Get-Content -LiteralPath $file -Raw | ConvertFrom-Json }
    $state = [ordered]@{}
    foreach ($list in 'Drives', 'RestorePoints', 'Restores') { $state[$list] = @($stored.$list | Where-Object { $_ }) }
    $state
}

function Save-RestoreState($State) {
    ConvertTo-Json -InputObject $State -Depth 4 | Set-Content -LiteralPath (Join-Path (Get-StandInFolder '') 'restore.json')
}

function ConvertTo-RestoreDrive([string]$Drive) { $Drive.Trim().TrimEnd('\').ToUpperInvariant() + '\' }

function Enable-ComputerRestore {
    [CmdletBinding()]
    param([Parameter(Position = 0, Mandatory = $true)] [string[]]$Drive)
    $state = Read-RestoreState
    foreach ($d in $Drive) {
        $name = ConvertTo-RestoreDrive $d
        if ($state.Drives -notcontains $name) { $state.Drives += $name }
    }
    Save-RestoreState $state
}

function Disable-ComputerRestore {
    [CmdletBinding()]
    param([Parameter(Position = 0, Mandatory = $true)] [string[]]$Drive)
    $state = Read-RestoreState
    $names = @($Drive | ForEach-Object { ConvertTo-RestoreDrive $_ })
    $state.Drives = @($state.Drives | Where-Object { $names -notcontains $_ })
    Save-RestoreState $state
}

function Checkpoint-Computer {
    [CmdletBinding()]
    param(
        [Parameter(Position = 0, Mandatory = $true)] [string]$Description,
        [Parameter(Position = 1)]
        [ValidateSet('APPLICATION_INSTALL', 'APPLICATION_UNINSTALL', 'DEVICE_DRIVER_INSTALL', 'MODIFY_SETTINGS', 'CANCELLED_OPERATION')]
        [string]$RestorePointType = 'APPLICATION_INSTALL'
    )
    $state = Read-RestoreState
    if ($state.Drives.Count -eq 0) { throw 'The restore point was not created: System Restore is turned off on every drive.' }
    $last = @($state.RestorePoints | ForEach-Object { [int]$_.SequenceNumber } | Sort-Object -Descending)
    $state.RestorePoints += [ordered]@{
        SequenceNumber = $(if ($last.Count) { $last[0] + 1 } else { 1 }); Description = $Description
        RestorePointType = $RestorePointType; CreationTime = [datetime]::Now.ToString('s')
    }
    Save-RestoreState $state
}

function Restore-Computer {
    [CmdletBinding()]
    param([Parameter(Position = 0, Mandatory = $true)] [int]$RestorePoint)
    $state = Read-RestoreState
    if (-not ($state.RestorePoints | Where-Object { [int]$_.SequenceNumber -eq $RestorePoint })) {
        throw "The restore point $RestorePoint does not exist on this computer."
    }
    $state.Restores += [ordered]@{ SequenceNumber = $RestorePoint; Time = [datetime]::Now.ToString('o') }
    Save-RestoreState $state
}
