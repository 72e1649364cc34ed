# Renames the virtual switch Name to NewName (Rename-VMSwitch).
try {
    $name = $%id%Name%id%
    $new = $%id%NewName%id%
    Rename-VMSwitch -Name $name -NewName $new -ErrorAction Stop
    $msg = "Renamed the virtual switch $name to $new"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not rename the virtual switch " + $%id%Name%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
