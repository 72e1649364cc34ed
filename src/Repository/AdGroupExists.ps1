# Conditional is True when the domain Domain (DNS name or distinguished name) holds a group whose
# name (CN) is CommonName, in the OU OrgUnit and below it when one is given (Get-ADGroup).
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $domain = Get-ADDomain -Identity $%id%Domain%id% -ErrorAction Stop
    $base = $domain.DistinguishedName
    $ou = [GVCommon.ActiveDirectoryUtil]::CleanDNSpaces($%id%OrgUnit%id%)
    if ($ou) { if ($ou -notmatch '=') { $ou = "OU=$ou" }; if ($ou -notmatch 'DC=') { $ou += ",$base" }; $base = $ou }
    $cn = $%id%CommonName%id%
    $found = @(Get-ADGroup -Filter "Name -eq '$cn'" -SearchBase $base -Server $domain.DNSRoot -ErrorAction Stop)
    $%id%Conditional%id% = [string]($found.Count -gt 0)
    $msg = "The group $cn exists under $base" + ': ' + $%id%Conditional%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not look for the group " + $%id%CommonName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
