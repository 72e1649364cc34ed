# The account of the user named (CN) CommonName in the domain Domain, looked for in the OU
# OrgUnit when one is given (Get-ADUser): its logon count, names, ADsPath, category, account
# control flags, SID and GUID.
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $domain = Get-ADDomain -Identity $%id%Domain%id% -ErrorAction Stop
    $base = $domain.DistinguishedName
    $ou = [GVCommon.ActiveDirectoryUtil]::CleanDNSpaces($%id%OrgUnit%id%)
    if ($ou) { if ($ou -notmatch '=') { $ou = "OU=$ou" }; if ($ou -notmatch 'DC=') { $ou += ",$base" }; $base = $ou }
    $cn = $%id%CommonName%id%
    $user = Get-ADUser -Filter "Name -eq '$cn'" -SearchBase $base -Properties LogonCount, ObjectCategory, UserAccountControl, CN `
        -Server $domain.DNSRoot -ErrorAction Stop | Select-Object -First 1
    if (-not $user) { throw "Cannot find the user $cn under $base" }
    $%id%LogonCount%id% = [int]$user.LogonCount
    $%id%DistinguishedName%id% = $user.DistinguishedName
    $%id%SAMAccountName%id% = $user.SamAccountName
    $%id%CN%id% = $user.CN
    $%id%ADSPath%id% = 'LDAP://' + $domain.DNSRoot + '/' + $user.DistinguishedName
    $%id%ObjectCategory%id% = $user.ObjectCategory
    $%id%UserAccountControl%id% = [int]$user.UserAccountControl
    $%id%Name%id% = $user.Name
    $%id%ObjectSID%id% = [string]$user.SID
    $%id%ObjectGUID%id% = [string]$user.ObjectGUID
    $msg = "Read the account of " + $user.DistinguishedName
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not read the account of " + $%id%CommonName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
