# Resets the password of the user given by its distinguished name UserDN, or else its name (CN)
# CommonName, in the domain Domain to Password (Set-ADAccountPassword -Reset).
$who = @($%id%UserDN%id%, $%id%CommonName%id%) | Where-Object { $_ } | Select-Object -First 1
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $domain = Get-ADDomain -Identity $%id%Domain%id% -ErrorAction Stop
    $id = [GVCommon.ActiveDirectoryUtil]::CleanDNSpaces($%id%UserDN%id%)
    if ([string]::IsNullOrEmpty($id)) {
        $cn = $%id%CommonName%id%
        $id = Get-ADUser -Filter "Name -eq '$cn'" -Server $domain.DNSRoot -ErrorAction Stop | Select-Object -First 1
        if (-not $id) { throw "Cannot find the user $cn" }
    }
    $user = Get-ADUser -Identity $id -Server $domain.DNSRoot -ErrorAction Stop
    $password = ConvertTo-SecureString -String $%id%Password%id% -AsPlainText -Force
    Set-ADAccountPassword -Identity $user -Reset -NewPassword $password -Server $domain.DNSRoot -ErrorAction Stop
    $msg = "Reset the password of " + $user.DistinguishedName
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not reset the password of " + $who + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
