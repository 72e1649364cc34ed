# Creates the virtual machine VMNAME in the folder VMPATH (New-VM) with MEMORYSTARTUPMEGABYTES MB
# of startup memory, starting from BOOTDEVICE, its network adapter on the virtual switch SWITCH
# (on none when empty). With OPTIONSET "Create New VHD" it gets a new virtual hard disk VHDFILE of
# VHDSIZEGIGABYTES GB; otherwise the existing disk VHDFILE, or no disk when VHDFILE is empty.
try {
    $name = $%id%VMNAME%id%
    $params = @{ Name = $name; MemoryStartupBytes = [long]$%id%MEMORYSTARTUPMEGABYTES%id% * 1MB; Path = $%id%VMPATH%id%; ErrorAction = 'Stop' }
    $boot = $%id%BOOTDEVICE%id%
    if (-not [string]::IsNullOrEmpty($boot)) { $params.BootDevice = $boot }
    $switch = $%id%SWITCH%id%
    if (-not [string]::IsNullOrEmpty($switch)) { $params.SwitchName = $switch }
    $vhd = $%id%VHDFILE%id%
    if ($%id%OPTIONSET%id% -eq 'Create New VHD') {
        $params.NewVHDPath = $vhd
        $params.NewVHDSizeBytes = [uint64]$%id%VHDSIZEGIGABYTES%id% * 1GB
    } elseif (-not [string]::IsNullOrEmpty($vhd)) {
        $params.VHDPath = $vhd
    } else {
        $params.NoVHD = $true
    }
    $vm = New-VM @params
    $msg = "Created the virtual machine $name in " + $vm.Path
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not create the virtual machine " + $%id%VMNAME%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
