# Makes the user UserName (account name or distinguished name) of the domain Domain change the
# password at the next logon (Set-ADUser -ChangePasswordAtLogon).
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $domain = Get-ADDomain -Identity $%id%Domain%id% -ErrorAction Stop
    $user = Get-ADUser -Identity ([GVCommon.ActiveDirectoryUtil]::CleanDNSpaces($%id%UserName%id%)) -Server $domain.DNSRoot -ErrorAction Stop
    Set-ADUser -Identity $user -ChangePasswordAtLogon $true -Server $domain.DNSRoot -ErrorAction Stop
    $msg = $user.DistinguishedName + " must change the password at the next logon"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not require a password change of " + $%id%UserName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
