# The groups named (CN) CommonName in the domain Domain, in the OU OrgUnit and below it when one
# is given (Get-ADGroup): name, distinguished name, account name, scope, category, SID and members.
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $domain = Get-ADDomain -Identity $%id%Domain%id% -ErrorAction Stop
    $base = $domain.DistinguishedName
    $ou = [GVCommon.ActiveDirectoryUtil]::CleanDNSpaces($%id%OrgUnit%id%)
    if ($ou) { if ($ou -notmatch '=') { $ou = "OU=$ou" }; if ($ou -notmatch 'DC=') { $ou += ",$base" }; $base = $ou }
    $cn = $%id%CommonName%id%
    $groups = @(Get-ADGroup -Filter "Name -eq '$cn'" -SearchBase $base -Properties Member, Description -Server $domain.DNSRoot -ErrorAction Stop)
    if ($groups.Count -eq 0) { throw "Cannot find the group $cn under $base" }
    $%id%GroupData%id% = @($groups | ForEach-Object {
        [PSCustomObject]@{ Name = $_.Name; DistinguishedName = $_.DistinguishedName; SamAccountName = $_.SamAccountName; GroupScope = $_.GroupScope
            GroupCategory = $_.GroupCategory; SID = $_.SID; Members = @($_.Member).Count }
    })
    $msg = "Found " + $groups.Count + " groups named $cn under $base"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not read the group " + $%id%CommonName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
