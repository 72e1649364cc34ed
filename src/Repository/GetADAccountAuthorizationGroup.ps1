# The security groups that make up the access token of the account User (distinguished name or
# account name) of the domain Domain, nested ones included (Get-ADAccountAuthorizationGroup).
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $domain = Get-ADDomain -Identity $%id%Domain%id% -ErrorAction Stop
    $user = [GVCommon.ActiveDirectoryUtil]::CleanDNSpaces($%id%User%id%)
    $groups = @(Get-ADAccountAuthorizationGroup -Identity $user -Server $domain.DNSRoot -ErrorAction Stop)
    $%id%GroupList%id% = @($groups | ForEach-Object {
        [PSCustomObject]@{ Name = $_.Name; SamAccountName = $_.SamAccountName; GroupCategory = $_.GroupCategory; GroupScope = $_.GroupScope; DistinguishedName = $_.DistinguishedName }
    })
    $msg = "$user has " + $groups.Count + " authorization groups"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not read the authorization groups of " + $%id%User%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
