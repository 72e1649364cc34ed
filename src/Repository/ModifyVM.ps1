# Changes the settings of the virtual machine VMName that are given (Set-VM): its name (NewName),
# automatic start and stop actions, start delay (seconds), memory (MemoryOption Dynamic or Static;
# MinMemory and MaxMemory in MB), notes, processor count and its snapshot and smart paging folders.
# Processor count and memory option change only while the VM is off.
try {
    $name = $%id%VMName%id%
    $params = @{ Name = $name; ErrorAction = 'Stop' }
    $texts = [ordered]@{ NewVMName = $%id%NewName%id%; AutomaticStartAction = $%id%AutomaticStartAction%id%
        AutomaticStopAction = $%id%AutomaticStopAction%id%; Notes = $%id%Notes%id%
        SnapshotFileLocation = $%id%SnapshotFileLocation%id%; SmartPagingFilePath = $%id%SmartPagingFilePath%id% }
    foreach ($key in $texts.Keys) { if (-not [string]::IsNullOrEmpty($texts[$key])) { $params[$key] = $texts[$key] } }
    $delay = [string]$%id%AutomaticStartDelay%id%
    if ($delay -ne '') { $params.AutomaticStartDelay = [int][double]$delay }
    $count = [string]$%id%ProcessorCount%id%
    if ($count -ne '') { $params.ProcessorCount = [long][double]$count }
    $option = [string]$%id%MemoryOption%id%
    if ($option -like 'Dynamic*') { $params.DynamicMemory = $true } elseif ($option -like 'Static*') { $params.StaticMemory = $true }
    $max = [string]$%id%MaxMemory%id%
    if ($max -ne '') { $params.MemoryMaximumBytes = [long][double]$max * 1MB }
    $min = [string]$%id%MinMemory%id%
    if ($min -ne '') { $params.MemoryMinimumBytes = [long][double]$min * 1MB }
    Set-VM @params
    $msg = "Changed the settings " + (@($params.Keys | Where-Object { $_ -notin 'Name', 'ErrorAction' }) -join ', ') + " of the virtual machine $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not change the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
