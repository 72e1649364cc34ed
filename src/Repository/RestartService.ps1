# Stops and starts Service again; Force also stops the services that depend on it.
try {
    $name = $%id%Service%id%
    $service = Get-Service -Name $name -ErrorAction Stop
    Restart-Service -Name $service.Name -Force:($%id%Force%id% -eq 'True') -ErrorAction Stop
    $status = [string](Get-Service -Name $service.Name -ErrorAction Stop).Status
    $msg = "Restarted the service " + $service.Name + ", now " + $status
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not restart the service " + $%id%Service%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
