# Turns NumLock at start on or off (NumLockStatus On or Off) in the BIOS of the virtual machine
# VMName and, when ChangeBootDeviceOrder is True, sets its boot order (Set-VMBios): the devices
# BootDevice1..4 that are given first, in that order, then the others as they were. The VM must be
# off.
try {
    $name = $%id%VMName%id%
    $params = @{ VMName = $name; ErrorAction = 'Stop' }
    if ([string]$%id%NumLockStatus%id% -match '^(On|True|Enabled?|Yes)$') { $params.EnableNumLock = $true } else { $params.DisableNumLock = $true }
    if ($%id%ChangeBootDeviceOrder%id% -eq 'True') {
        $first = @($%id%BootDevice1%id%, $%id%BootDevice2%id%, $%id%BootDevice3%id%, $%id%BootDevice4%id% | Where-Object { $_ } | Select-Object -Unique)
        $current = (Get-VMBios -VMName $name -ErrorAction Stop).StartupOrder
        $params.StartupOrder = $first + @($current | Where-Object { $first -notcontains $_ })
    }
    Set-VMBios @params
    $bios = Get-VMBios -VMName $name -ErrorAction Stop
    $msg = "Set the BIOS of the virtual machine " + $name + ": NumLock " + $bios.NumLockEnabled + ", boot order " + ($bios.StartupOrder -join ', ')
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not set the BIOS of the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
