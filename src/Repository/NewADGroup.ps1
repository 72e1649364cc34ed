# Creates the global security group GroupName in the domain Domain (New-ADGroup), in the OU
# OrgUnit (the Users container when none is given), with the account name samAccountName
# (GroupName when none is given).
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $domain = Get-ADDomain -Identity $%id%Domain%id% -ErrorAction Stop
    $base = $domain.UsersContainer
    $ou = [GVCommon.ActiveDirectoryUtil]::CleanDNSpaces($%id%OrgUnit%id%)
    if ($ou) { if ($ou -notmatch '=') { $ou = "OU=$ou" }; if ($ou -notmatch 'DC=') { $ou += ',' + $domain.DistinguishedName }; $base = $ou }
    $sam = $%id%samAccountName%id%
    if ([string]::IsNullOrEmpty($sam)) { $sam = $%id%GroupName%id% }
    $group = New-ADGroup -Name $%id%GroupName%id% -SamAccountName $sam -GroupScope Global -GroupCategory Security -Path $base `
        -Server $domain.DNSRoot -PassThru -ErrorAction Stop
    $msg = "Created the group " + $group.DistinguishedName
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not create the group " + $%id%GroupName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
