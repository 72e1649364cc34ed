# Stand-in for the PrintManagement cmdlets over one JSON file per print server in
# <state>/printing/<computer>.json, where <state> is $env:PEE_STANDIN_STATE (default: pee-standin
# in the system temp folder) and <computer> is "localhost" for this computer:
#   { "DefaultPrinter": "Laser",
#     "Printers": [ { "Name": "HP1", "Type": "Local", "DriverName": "HP Universal", "PortName": "IP_10.0.0.5",
#                     "Shared": true, "ShareName": "HP1", "PrinterStatus": "Normal",
#                     "Jobs": [ { "Id": 1, "DocumentName": "a.docx", "UserName": "alice", "JobStatus": "Normal",
#                                 "Size": 2048, "TotalPages": 2, "SubmittedTime": "2024-01-01T10:00:00" } ] } ],
#     "Drivers": [ { "Name": "HP Universal", "PrinterEnvironment": "Windows x64" } ] }
# This computer's spooler always answers (without a file it has no printers); another computer's
# answers when it has a file. A connection to a shared printer (Add-Printer -ConnectionName
# \\server\share) is a printer of Type "Connection" here and brings the server's driver along, as
# point and print does. Server, printer and driver names are matched without regard to case.

function Test-LocalComputer([string]$ComputerName) {
    [string]::IsNullOrEmpty($ComputerName) -or @('.', 'localhost', '127.0.0.1', '::1', [Environment]::MachineName) -contains $ComputerName
}

function Write-PrintError($Cmdlet, [string]$Message, [string]$HResult, $Target, [string]$Category = 'ObjectNotFound') {
    $Cmdlet.WriteError([System.Management.Automation.ErrorRecord]::new([System.InvalidOperationException]::new($Message),
        "HRESULT $HResult,$($Cmdlet.MyInvocation.MyCommand.Name)", $Category, $Target))
}

function Read-PrintServer([string]$ComputerName, $Cmdlet) {
    $root = $env:PEE_STANDIN_STATE
    if ([string]::IsNullOrEmpty($root)) { $root = Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }
    $local = Test-LocalComputer $ComputerName
    $path = Join-Path (Join-Path $root 'printing') ($(if ($local) { 'localhost' } else { $ComputerName }) + '.json')
    $path = (Get-ChildItem -LiteralPath (Split-Path $path) -Filter '*.json' -ErrorAction SilentlyContinue | Where-Object Name -eq (Split-Path -Leaf $path) | Select-Object -First 1).FullName ?? $path
    if (Test-Path -LiteralPath $path) {
        $server = Get-Content -LiteralPath $path -Raw | ConvertFrom-Json -AsHashtable
    } elseif ($local) {
        $server = [ordered]@{}
    } else {
        Write-PrintError $Cmdlet 'The spooler service is not reachable.  Ensure the spooler service is running.' '0x800706ba' $ComputerName 'ConnectionError'
        return
    }
    $server.Printers = @($server.Printers | Where-Object { $_ })
    foreach ($printer in $server.Printers) { $printer.Jobs = @($printer.Jobs | Where-Object { $_ }) }
    $server.Drivers = @($server.Drivers | Where-Object { $_ })
    $server.Path = $path
    $server.ComputerName = $(if ($local) { [Environment]::MachineName } else { $ComputerName })
    $server
}

function Save-PrintServer($Server) {
    $path = $Server.Path
    $Server.Remove('Path'); $Server.Remove('ComputerName')
    New-Item -ItemType Directory -Path (Split-Path -Parent $path) -Force | Out-Null
    ConvertTo-Json -InputObject $Server -Depth 6 | Set-Content -LiteralPath $path
}

function Find-Printer($Server, [string]$Name, $Cmdlet) {
    $printer = $Server.Printers | Where-Object { $_.Name -eq $Name } | Select-Object -First 1
    if (-not $printer) { Write-PrintError $Cmdlet 'The specified printer was not found.' '0x80070709' $Name }
    $printer
}

function Get-Printer {
    [CmdletBinding()]
    param([Parameter(Position = 0)][string[]]$Name)
    $server = Read-PrintServer '' $PSCmdlet
    $printers = if ($Name) { foreach ($n in $Name) { Find-Printer $server $n $PSCmdlet } } else { $server.Printers }
    foreach ($p in @($printers | Where-Object { $_ })) {
        [PSCustomObject]@{
            PSTypeName = 'Microsoft.Management.Infrastructure.CimInstance#ROOT/StandardCimv2/MSFT_Printer'
            Name = $p.Name; ComputerName = $server.ComputerName; Type = $p.Type; DriverName = $p.DriverName; PortName = $p.PortName
            Shared = [bool]$p.Shared; ShareName = $p.ShareName; PrinterStatus = $p.PrinterStatus; JobCount = @($p.Jobs).Count
        }
    }
}

function Add-Printer {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true)][string]$ConnectionName)
    if ($ConnectionName -notmatch '^\\\\([^\\]+)\\([^\\]+)$') { Write-PrintError $PSCmdlet 'The printer name is invalid.' '0x80070709' $ConnectionName; return }
    $serverName, $shareName = $Matches[1], $Matches[2]
    $remote = Read-PrintServer $serverName $PSCmdlet
    if (-not $remote) { return }
    $shared = $remote.Printers | Where-Object { $_.Shared -and $_.ShareName -eq $shareName } | Select-Object -First 1
    if (-not $shared) { Write-PrintError $PSCmdlet 'The printer name is invalid.' '0x80070709' $ConnectionName; return }
    $server = Read-PrintServer '' $PSCmdlet
    $name = '\\' + $serverName + '\' + $shared.ShareName
    if ($server.Printers | Where-Object { $_.Name -eq $name }) { Write-PrintError $PSCmdlet 'The printer already exists.' '0x8007070a' $name 'ResourceExists'; return }
    $server.Printers = @($server.Printers) + [ordered]@{
        Name = $name; Type = 'Connection'; DriverName = $shared.DriverName; PortName = ''; Shared = $false; ShareName = ''; PrinterStatus = 'Normal'; Jobs = @()
    }
    if (-not ($server.Drivers | Where-Object { $_.Name -eq $shared.DriverName })) {
        $driver = $remote.Drivers | Where-Object { $_.Name -eq $shared.DriverName } | Select-Object -First 1
        $server.Drivers = @($server.Drivers) + [ordered]@{ Name = $shared.DriverName; PrinterEnvironment = $(if ($driver) { $driver.PrinterEnvironment } else { 'Windows x64' }) }
    }
    Save-PrintServer $server
}

function Get-PrinterDriver {
    [CmdletBinding()]
    param([string]$ComputerName)
    $server = Read-PrintServer $ComputerName $PSCmdlet
    foreach ($d in $server.Drivers) {
        [PSCustomObject]@{
            PSTypeName = 'Microsoft.Management.Infrastructure.CimInstance#ROOT/StandardCimv2/MSFT_PrinterDriver'
            Name = $d.Name; PrinterEnvironment = $d.PrinterEnvironment; ComputerName = $server.ComputerName
        }
    }
}

function Add-PrinterDriver {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Name)
    $server = Read-PrintServer '' $PSCmdlet
    if ($server.Drivers | Where-Object { $_.Name -eq $Name }) { return }
    $server.Drivers = @($server.Drivers) + [ordered]@{ Name = $Name; PrinterEnvironment = 'Windows x64' }
    Save-PrintServer $server
}

function Remove-PrinterDriver {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$Name)
    $server = Read-PrintServer '' $PSCmdlet
    if (-not ($server.Drivers | Where-Object { $_.Name -eq $Name })) { Write-PrintError $PSCmdlet 'The specified printer driver was not found.' '0x80070705' $Name; return }
    if ($server.Printers | Where-Object { $_.DriverName -eq $Name }) { Write-PrintError $PSCmdlet 'The specified printer driver is currently in use.' '0x80070bb9' $Name 'ResourceBusy'; return }
    $server.Drivers = @($server.Drivers | Where-Object { $_.Name -ne $Name })
    Save-PrintServer $server
}

function Get-PrintJob {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$PrinterName)
    $server = Read-PrintServer '' $PSCmdlet
    $printer = Find-Printer $server $PrinterName $PSCmdlet
    foreach ($j in $printer.Jobs) {
        [PSCustomObject]@{
            PSTypeName = 'Microsoft.Management.Infrastructure.CimInstance#ROOT/StandardCimv2/MSFT_PrintJob'
            Id = $j.Id; PrinterName = $printer.Name; ComputerName = $server.ComputerName; DocumentName = $j.DocumentName; UserName = $j.UserName
            JobStatus = $j.JobStatus; Size = $j.Size; TotalPages = $j.TotalPages; SubmittedTime = $j.SubmittedTime
        }
    }
}

function Remove-PrintJob {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true)][string]$PrinterName, [Parameter(Mandatory = $true)][uint32]$ID)
    $server = Read-PrintServer '' $PSCmdlet
    $printer = Find-Printer $server $PrinterName $PSCmdlet
    if (-not $printer) { return }
    if (-not ($printer.Jobs | Where-Object { $_.Id -eq $ID })) { Write-PrintError $PSCmdlet 'The specified print job was not found.' '0x80070057' $ID; return }
    $printer.Jobs = @($printer.Jobs | Where-Object { $_.Id -ne $ID })
    Save-PrintServer $server
}
