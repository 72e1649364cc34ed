# Enables the user account of the domain Domain given by its distinguished name
# DistinguishedName, or its account name UserSamAccountName, or its name CommonName in the OU
# OrgUnit (Enable-ADAccount).
$who = @($%id%DistinguishedName%id%, $%id%UserSamAccountName%id%, $%id%CommonName%id%) | Where-Object { $_ } | Select-Object -First 1
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $domain = Get-ADDomain -Identity $%id%Domain%id% -ErrorAction Stop
    $id = [GVCommon.ActiveDirectoryUtil]::CleanDNSpaces($%id%DistinguishedName%id%)
    if ([string]::IsNullOrEmpty($id)) { $id = $%id%UserSamAccountName%id% }
    if ([string]::IsNullOrEmpty($id)) {
        $base = $domain.DistinguishedName
        $ou = [GVCommon.ActiveDirectoryUtil]::CleanDNSpaces($%id%OrgUnit%id%)
        if ($ou) { if ($ou -notmatch '=') { $ou = "OU=$ou" }; if ($ou -notmatch 'DC=') { $ou += ",$base" }; $base = $ou }
        $cn = $%id%CommonName%id%
        $id = Get-ADUser -Filter "Name -eq '$cn'" -SearchBase $base -Server $domain.DNSRoot -ErrorAction Stop | Select-Object -First 1
        if (-not $id) { throw "Cannot find the user $cn under $base" }
    }
    $user = Get-ADUser -Identity $id -Server $domain.DNSRoot -ErrorAction Stop
    Enable-ADAccount -Identity $user -Server $domain.DNSRoot -ErrorAction Stop
    $msg = "Enabled the user " + $user.DistinguishedName
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not enable the user " + $who + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
