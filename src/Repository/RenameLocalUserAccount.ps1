# Renames the local user account UserName of this computer to NewUserName (Rename-LocalUser) and,
# when FullName is given, sets its full name (Set-LocalUser).
try {
    $newName = $%id%NewUserName%id%
    Rename-LocalUser -Name $%id%UserName%id% -NewName $newName -ErrorAction Stop
    if (-not [string]::IsNullOrEmpty($%id%FullName%id%)) {
        Set-LocalUser -Name $newName -FullName $%id%FullName%id% -ErrorAction Stop
    }
    $msg = "Renamed the local user " + $%id%UserName%id% + " to $newName"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not rename the local user " + $%id%UserName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
