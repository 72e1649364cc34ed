# Removes the account User from the group Group of the domain Domain (Remove-ADGroupMember); both
# are given by distinguished name (or account name).
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $domain = Get-ADDomain -Identity $%id%Domain%id% -ErrorAction Stop
    $user = [GVCommon.ActiveDirectoryUtil]::CleanDNSpaces($%id%User%id%)
    $group = [GVCommon.ActiveDirectoryUtil]::CleanDNSpaces($%id%Group%id%)
    Remove-ADGroupMember -Identity $group -Members $user -Server $domain.DNSRoot -Confirm:$false -ErrorAction Stop
    $msg = "Removed $user from the group $group"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not remove " + $%id%User%id% + " from the group " + $%id%Group%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
