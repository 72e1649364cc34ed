# Stand-in for Get-Counter: -ListSet (counter set names, wildcards) and -Counter paths
# ("\Set(Instance)\Counter", "\Set\Counter", "\\computer\..."; instance * for all) sampled
# -MaxSamples times, -SampleInterval seconds apart, on this computer only. Each value is read off
# this machine: Processor from /proc/stat, Memory from /proc/meminfo, LogicalDisk from the mounted
# file systems (.NET DriveInfo), Network Interface from /proc/net/dev, System from /proc. Rates and
# percentages are taken over the interval before each sample, as Windows does. Nothing is stored.

function Read-CounterSnapshot {
    $cpu = [ordered]@{}
    foreach ($line in Get-Content -LiteralPath '/proc/stat') {
        if ($line -match '^cpu(\d*)\s+(.+)$') { $cpu[$(if ($Matches[1] -eq '') { '_Total' } else { $Matches[1] })] = [long[]]($Matches[2].Trim() -split '\s+') }
    }
    $mem = @{}
    foreach ($line in Get-Content -LiteralPath '/proc/meminfo') { if ($line -match '^(\w+):\s+(\d+)') { $mem[$Matches[1]] = [long]$Matches[2] * 1024 } }
    $disks = [ordered]@{}
    foreach ($d in [System.IO.DriveInfo]::GetDrives()) {
        if (@('Fixed', 'Removable', 'Network') -contains [string]$d.DriveType -and -not $disks.Contains($d.Name)) {
            try { $disks[$d.Name] = @{ Free = $d.AvailableFreeSpace; Size = $d.TotalSize } } catch { }
        }
    }
    $net = [ordered]@{}
    foreach ($line in Get-Content -LiteralPath '/proc/net/dev' | Select-Object -Skip 2) {
        $name, $data = $line.Split(':', 2); $f = [long[]]($data.Trim() -split '\s+'); $net[$name.Trim()] = @{ Rx = $f[0]; Tx = $f[8] }
    }
    @{
        Time = [datetime]::Now; Cpu = $cpu; Mem = $mem; Disks = $disks; Net = $net
        Processes = @(Get-ChildItem -Path '/proc' -Directory | Where-Object { $_.Name -match '^\d+$' }).Count
        Uptime = [double]((Get-Content -LiteralPath '/proc/uptime').Split(' ')[0])
    }
}

# Share of the processor time spent in the given /proc/stat fields (user nice system idle iowait
# irq softirq steal) between two snapshots.
function Get-CpuShare($A, $B, [string]$Instance, [int[]]$Fields) {
    $before = $A.Cpu[$Instance]; $after = $B.Cpu[$Instance]
    $total = 0; $part = 0
    for ($i = 0; $i -lt [math]::Min(8, $after.Count); $i++) { $total += $after[$i] - $before[$i]; if ($Fields -contains $i) { $part += $after[$i] - $before[$i] } }
    if ($total -le 0) { return 0.0 }
    100.0 * $part / $total
}

$script:CounterSets = [ordered]@{
    'Processor' = @{
        Type = 'MultiInstance'; Description = 'The time the processors spend running code, per processor and in total.'
        Instances = { param($s) $s.Cpu.Keys }
        Counters = [ordered]@{
            '% Processor Time'  = { param($i, $a, $b, $sec) 100.0 - (Get-CpuShare $a $b $i 3, 4) }
            '% User Time'       = { param($i, $a, $b, $sec) Get-CpuShare $a $b $i 0, 1 }
            '% Privileged Time' = { param($i, $a, $b, $sec) Get-CpuShare $a $b $i 2, 5, 6 }
            '% Idle Time'       = { param($i, $a, $b, $sec) Get-CpuShare $a $b $i 3, 4 }
        }
    }
    'Memory' = @{
        Type = 'SingleInstance'; Description = 'The physical and committed memory of the computer.'
        Counters = [ordered]@{
            'Available Bytes'  = { param($i, $a, $b, $sec) [double]$b.Mem['MemAvailable'] }
            'Available KBytes' = { param($i, $a, $b, $sec) [double][math]::Floor($b.Mem['MemAvailable'] / 1KB) }
            'Available MBytes' = { param($i, $a, $b, $sec) [double][math]::Floor($b.Mem['MemAvailable'] / 1MB) }
            'Committed Bytes'  = { param($i, $a, $b, $sec) [double]$b.Mem['Committed_AS'] }
            'Commit Limit'     = { param($i, $a, $b, $sec) [double]$b.Mem['CommitLimit'] }
        }
    }
    'LogicalDisk' = @{
        Type = 'MultiInstance'; Description = 'The free space of the mounted file systems.'
        Instances = { param($s) @('_Total') + @($s.Disks.Keys) }
        Counters = [ordered]@{
            '% Free Space'   = { param($i, $a, $b, $sec) $d = @(if ($i -eq '_Total') { $b.Disks.Values } else { $b.Disks[$i] }); $size = ($d.Size | Measure-Object -Sum).Sum; if ($size) { 100.0 * ($d.Free | Measure-Object -Sum).Sum / $size } else { 0.0 } }
            'Free Megabytes' = { param($i, $a, $b, $sec) $d = @(if ($i -eq '_Total') { $b.Disks.Values } else { $b.Disks[$i] }); [double][math]::Floor(($d.Free | Measure-Object -Sum).Sum / 1MB) }
        }
    }
    'Network Interface' = @{
        Type = 'MultiInstance'; Description = 'The bytes sent and received by each network interface.'
        Instances = { param($s) $s.Net.Keys }
        Counters = [ordered]@{
            'Bytes Received/sec' = { param($i, $a, $b, $sec) ($b.Net[$i].Rx - $a.Net[$i].Rx) / $sec }
            'Bytes Sent/sec'     = { param($i, $a, $b, $sec) ($b.Net[$i].Tx - $a.Net[$i].Tx) / $sec }
            'Bytes Total/sec'    = { param($i, $a, $b, $sec) ($b.Net[$i].Rx + $b.Net[$i].Tx - $a.Net[$i].Rx - $a.Net[$i].Tx) / $sec }
        }
    }
    'System' = @{
        Type = 'SingleInstance'; Description = 'The processes and the up time of the computer.'
        Counters = [ordered]@{
            'Processes'      = { param($i, $a, $b, $sec) [double]$b.Processes }
            'System Up Time' = { param($i, $a, $b, $sec) $b.Uptime }
        }
    }
}

function Assert-CounterComputer([string[]]$ComputerName) {
    foreach ($computer in $ComputerName) {
        if ($computer -and @('.', 'localhost', '127.0.0.1', [Environment]::MachineName) -notcontains $computer.TrimStart('\')) { throw 'Unable to connect to the specified computer or the computer is offline.' }
    }
}

function Get-Counter {
    [CmdletBinding(DefaultParameterSetName = 'GetCounterSet')]
    param(
        [Parameter(ParameterSetName = 'ListSetSet', Position = 0, Mandatory = $true)] [string[]]$ListSet,
        [Parameter(ParameterSetName = 'GetCounterSet', Position = 0)] [string[]]$Counter = @('\Processor(_Total)\% Processor Time', '\Memory\Available MBytes'),
        [Parameter(ParameterSetName = 'GetCounterSet')] [ValidateRange(1, 2147483647)] [int]$SampleInterval = 1,
        [Parameter(ParameterSetName = 'GetCounterSet')] [ValidateRange(1, 9223372036854775807)] [long]$MaxSamples = 1,
        [Alias('Cn')] [string[]]$ComputerName
    )
    Assert-CounterComputer $ComputerName
    $machine = [Environment]::MachineName.ToLowerInvariant()
    if ($PSCmdlet.ParameterSetName -eq 'ListSetSet') {
        $snapshot = Read-CounterSnapshot
        foreach ($name in $script:CounterSets.Keys) {
            if (-not ($ListSet | Where-Object { $name -like $_ })) { continue }
            $set = $script:CounterSets[$name]
            $multi = $set.Type -eq 'MultiInstance'
            $paths = @($set.Counters.Keys | ForEach-Object { if ($multi) { "\$name(*)\$_" } else { "\$name\$_" } })
            [PSCustomObject]@{
                PSTypeName = 'Microsoft.PowerShell.Commands.GetCounter.CounterSet'
                CounterSetName = $name; MachineName = '.'; CounterSetType = $set.Type; Description = $set.Description
                Paths = $paths; Counter = $paths
                PathsWithInstances = @(if ($multi) { foreach ($i in & $set.Instances $snapshot) { $set.Counters.Keys | ForEach-Object { "\$name($i)\$_" } } })
            }
        }
        return
    }
    $queries = foreach ($path in $Counter) {
        if ($path -notmatch '^(?:\\\\[^\\]+)?\\([^\\(]+)(?:\(([^)]*)\))?\\(.+)$') { throw "The specified counter path could not be interpreted: $path" }
        $setName = @($script:CounterSets.Keys | Where-Object { $_ -eq $Matches[1] })[0]
        if (-not $setName) { throw "The specified object was not found on the computer: $path" }
        $counterName = @($script:CounterSets[$setName].Counters.Keys | Where-Object { $_ -eq $Matches[3] })[0]
        if (-not $counterName) { throw "The specified counter could not be found: $path" }
        @{ Set = $setName; Instance = $Matches[2]; Counter = $counterName; Path = $path }
    }
    $previous = Read-CounterSnapshot
    for ($n = 0; $n -lt $MaxSamples; $n++) {
        Start-Sleep -Seconds $SampleInterval
        $current = Read-CounterSnapshot
        $seconds = ($current.Time - $previous.Time).TotalSeconds
        $samples = foreach ($q in $queries) {
            $set = $script:CounterSets[$q.Set]
            $instances = if ($set.Type -ne 'MultiInstance') { @('') } elseif ($q.Instance -eq '*') { @(& $set.Instances $current) } else { @($q.Instance) }
            foreach ($i in $instances) {
                if ($i -ne '' -and @(& $set.Instances $current) -notcontains $i) { throw "The specified instance is not present: $($q.Path)" }
                $value = [double](& $set.Counters[$q.Counter] $i $previous $current $seconds)
                [PSCustomObject]@{
                    PSTypeName = 'Microsoft.PowerShell.Commands.GetCounter.PerformanceCounterSample'
                    Path = ('\\{0}\{1}{2}\{3}' -f $machine, $q.Set, $(if ($i -ne '') { "($i)" }), $q.Counter).ToLowerInvariant()
                    InstanceName = $i.ToLowerInvariant(); CookedValue = $value; Timestamp = $current.Time
                }
            }
        }
        [PSCustomObject]@{
            PSTypeName = 'Microsoft.PowerShell.Commands.GetCounter.PerformanceCounterSampleSet'
            Timestamp = $current.Time; CounterSamples = @($samples)
            Readings = (@($samples | ForEach-Object { $_.Path + ' :' + [Environment]::NewLine + $_.CookedValue }) -join ([Environment]::NewLine * 2))
        }
        $previous = $current
    }
}
