# The virtual switches of this host (Get-VMSwitch): those named Name (wildcards allowed) when given,
# of type Type (External, Internal or Private; All or empty: every type).
try {
    $params = @{ ErrorAction = 'Stop' }
    $name = $%id%Name%id%
    if (-not [string]::IsNullOrEmpty($name)) { $params.Name = $name }
    $type = $%id%Type%id%
    if (-not [string]::IsNullOrEmpty($type) -and $type -ne 'All') { $params.SwitchType = $type }
    $switches = @(Get-VMSwitch @params)
    $%id%Switches%id% = $switches
    $msg = "Found " + $switches.Count + " virtual switches"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the virtual switches: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
