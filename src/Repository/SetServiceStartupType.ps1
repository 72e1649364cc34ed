# Sets the startup type of Service (Automatic, Manual, Disabled).
try {
    $name = $%id%Service%id%
    $startupType = $%id%StartupType%id%
    $service = Get-Service -Name $name -ErrorAction Stop
    Set-Service -Name $service.Name -StartupType $startupType -ErrorAction Stop
    $msg = "The startup type of the service " + $service.Name + " is now " + $startupType
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not set the startup type of the service " + $%id%Service%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
