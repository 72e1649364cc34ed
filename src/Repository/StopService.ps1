# Stops Service; Force also stops the services that depend on it. With Disable the service's
# startup type becomes Disabled.
try {
    $name = $%id%Service%id%
    $service = Get-Service -Name $name -ErrorAction Stop
    Stop-Service -Name $service.Name -Force:($%id%Force%id% -eq 'True') -ErrorAction Stop
    if ($%id%Disable%id% -eq 'True') {
        Set-Service -Name $service.Name -StartupType Disabled -ErrorAction Stop
    }
    $after = Get-Service -Name $service.Name -ErrorAction Stop
    $msg = "Stopped the service " + $service.Name + ", now " + $after.Status + ", startup type " + $after.StartType
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not stop the service " + $%id%Service%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
