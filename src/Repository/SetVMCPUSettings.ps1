# Changes the processor settings of the virtual machine VMName that are given (Set-VMProcessor):
# CPUCount processors (at most the host's logical processors; the VM must be off), CPUMaximum and
# Reserve (percent), RelativeWeight, the NUMA limits, the two compatibility flags (True or False;
# the VM must be off) and the processor resource pool ResourcePoolName.
try {
    $name = $%id%VMName%id%
    $params = @{ VMName = $name; ErrorAction = 'Stop' }
    $numbers = [ordered]@{ Count = $%id%CPUCount%id%; Maximum = $%id%CPUMaximum%id%; Reserve = $%id%Reserve%id%
        RelativeWeight = $%id%RelativeWeight%id%; MaximumCountPerNumaNode = $%id%MaximumCountPerNumaNode%id%
        MaximumCountPerNumaSocket = $%id%MaximumCountPerNumaSocket%id% }
    foreach ($key in $numbers.Keys) { if ([string]$numbers[$key] -ne '') { $params[$key] = [long][double]$numbers[$key] } }
    $flags = [ordered]@{ CompatibilityForMigrationEnabled = $%id%CompatibilityForMigrationEnabled%id%
        CompatibilityForOlderOperatingSystemsEnabled = $%id%CompatibilityForOlderOperatingSystemsEnabled%id% }
    foreach ($key in $flags.Keys) { if ([string]$flags[$key] -ne '') { $params[$key] = $flags[$key] -eq 'True' } }
    $pool = [string]$%id%ResourcePoolName%id%
    if ($pool -ne '') { $params.ResourcePoolName = $pool }
    if ($params.PSBase.Count -eq 2) { throw "No processor setting was given" }
    Set-VMProcessor @params
    $msg = "Changed the processor settings " + (@($params.Keys | Where-Object { $_ -notin 'VMName', 'ErrorAction' }) -join ', ') + " of the virtual machine $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not change the processor settings of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
