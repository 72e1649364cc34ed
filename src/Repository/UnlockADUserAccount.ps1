# Unlocks the account of the user UserName (account name or distinguished name) of the domain
# Domain, locked out after too many wrong passwords (Unlock-ADAccount).
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $domain = Get-ADDomain -Identity $%id%Domain%id% -ErrorAction Stop
    $user = Get-ADUser -Identity ([GVCommon.ActiveDirectoryUtil]::CleanDNSpaces($%id%UserName%id%)) -Server $domain.DNSRoot -ErrorAction Stop
    Unlock-ADAccount -Identity $user -Server $domain.DNSRoot -ErrorAction Stop
    $msg = "Unlocked the account of " + $user.DistinguishedName
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not unlock the account of " + $%id%UserName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
