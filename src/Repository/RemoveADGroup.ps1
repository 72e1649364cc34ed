# Deletes the group named (CN) CommonName from the domain Domain, looked for in the OU OrgUnit
# when one is given (Remove-ADGroup).
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $domain = Get-ADDomain -Identity $%id%Domain%id% -ErrorAction Stop
    $base = $domain.DistinguishedName
    $ou = [GVCommon.ActiveDirectoryUtil]::CleanDNSpaces($%id%OrgUnit%id%)
    if ($ou) { if ($ou -notmatch '=') { $ou = "OU=$ou" }; if ($ou -notmatch 'DC=') { $ou += ",$base" }; $base = $ou }
    $cn = $%id%CommonName%id%
    $group = Get-ADGroup -Filter "Name -eq '$cn'" -SearchBase $base -Server $domain.DNSRoot -ErrorAction Stop | Select-Object -First 1
    if (-not $group) { throw "Cannot find the group $cn under $base" }
    Remove-ADGroup -Identity $group -Server $domain.DNSRoot -Confirm:$false -ErrorAction Stop
    $msg = "Deleted the group " + $group.DistinguishedName
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not delete the group " + $%id%CommonName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
