# Starts Service. A disabled service is started only when Disabled is True; it then gets the
# startup type StartupType (Manual when none is given). Otherwise a given StartupType is set
# before the service starts.
try {
    $name = $%id%Service%id%
    $startupType = $%id%StartupType%id%
    $service = Get-Service -Name $name -ErrorAction Stop
    if ([string]$service.StartType -eq 'Disabled') {
        if ($%id%Disabled%id% -ne 'True') { throw ("The service " + $service.Name + " is disabled") }
        if ([string]::IsNullOrEmpty($startupType)) { $startupType = 'Manual' }
    }
    if (-not [string]::IsNullOrEmpty($startupType)) {
        Set-Service -Name $service.Name -StartupType $startupType -ErrorAction Stop
    }
    Start-Service -Name $service.Name -ErrorAction Stop
    $status = [string](Get-Service -Name $service.Name -ErrorAction Stop).Status
    $msg = "Started the service " + $service.Name + ", now " + $status
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not start the service " + $%id%Service%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
