# The members of the group GroupName (account name or distinguished name) of the domain Domain
# (Get-ADGroupMember): name, account name, class and distinguished name of each.
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $domain = Get-ADDomain -Identity $%id%Domain%id% -ErrorAction Stop
    $group = [GVCommon.ActiveDirectoryUtil]::CleanDNSpaces($%id%GroupName%id%)
    $members = @(Get-ADGroupMember -Identity $group -Server $domain.DNSRoot -ErrorAction Stop)
    $%id%Members%id% = @($members | ForEach-Object {
        [PSCustomObject]@{ Name = $_.Name; SamAccountName = $_.SamAccountName; ObjectClass = $_.ObjectClass; DistinguishedName = $_.DistinguishedName }
    })
    $msg = "The group $group has " + $members.Count + " members"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not read the members of the group " + $%id%GroupName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
