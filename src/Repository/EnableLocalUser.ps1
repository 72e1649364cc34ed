# Enables the local user account UserName of this computer (Enable-LocalUser).
try {
    Enable-LocalUser -Name $%id%UserName%id% -ErrorAction Stop
    $msg = "Enabled the local user " + $%id%UserName%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not enable the local user " + $%id%UserName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
