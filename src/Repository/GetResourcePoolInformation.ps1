# The resource pool ResourcePoolName of type ResourceType (Get-VMResourcePool): its name, type,
# parents, whether it is metered, and for an Ethernet pool its virtual switches (Get-VMSwitch).
try {
    $name = $%id%ResourcePoolName%id%
    $pool = Get-VMResourcePool -Name $name -ResourcePoolType $%id%ResourceType%id% -ErrorAction Stop | Select-Object -First 1
    $%id%Name%id% = $pool.Name
    $%id%ResourcePoolType%id% = [string]$pool.ResourcePoolType
    $%id%ParentName%id% = @($pool.ParentName)
    $%id%ResourceMeteringEnabled%id% = $pool.ResourceMeteringEnabled
    $%id%VMSwitches%id% = @(if ($pool.ResourcePoolType -eq 'Ethernet') { Get-VMSwitch -ResourcePoolName $pool.Name -ErrorAction Stop })
    $msg = "Read the resource pool $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not read the resource pool " + $%id%ResourcePoolName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
