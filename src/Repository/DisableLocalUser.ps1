# Disables the local user account UserName of this computer (Disable-LocalUser).
try {
    Disable-LocalUser -Name $%id%UserName%id% -ErrorAction Stop
    $msg = "Disabled the local user " + $%id%UserName%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not disable the local user " + $%id%UserName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
