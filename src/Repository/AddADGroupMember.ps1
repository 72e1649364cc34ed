# Adds an account of the domain Domain to a group (Add-ADGroupMember). The account is given by
# its distinguished name DistinguishedName, or its account name UserSamAccountName, or its name
# User; the group by GroupDistinguishedName, or GroupSamAccountName, or its name Group.
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $domain = Get-ADDomain -Identity $%id%Domain%id% -ErrorAction Stop
    $server = $domain.DNSRoot
    $member = [GVCommon.ActiveDirectoryUtil]::CleanDNSpaces($%id%DistinguishedName%id%)
    if ([string]::IsNullOrEmpty($member)) { $member = $%id%UserSamAccountName%id% }
    if ([string]::IsNullOrEmpty($member)) {
        $cn = $%id%User%id%
        $member = Get-ADObject -Filter "Name -eq '$cn'" -Server $server -ErrorAction Stop | Where-Object { 'user', 'computer', 'group' -contains $_.ObjectClass } | Select-Object -First 1
        if (-not $member) { throw "Cannot find the account $cn" }
    }
    $group = [GVCommon.ActiveDirectoryUtil]::CleanDNSpaces($%id%GroupDistinguishedName%id%)
    if ([string]::IsNullOrEmpty($group)) { $group = $%id%GroupSamAccountName%id% }
    if ([string]::IsNullOrEmpty($group)) {
        $cn = $%id%Group%id%
        $group = Get-ADGroup -Filter "Name -eq '$cn'" -Server $server -ErrorAction Stop | Select-Object -First 1
        if (-not $group) { throw "Cannot find the group $cn" }
    }
    $group = Get-ADGroup -Identity $group -Server $server -ErrorAction Stop
    $member = Get-ADObject -Identity $member -Server $server -ErrorAction Stop
    Add-ADGroupMember -Identity $group -Members $member -Server $server -ErrorAction Stop
    $msg = "Added " + $member.DistinguishedName + " to the group " + $group.DistinguishedName
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not add the account to the group: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
