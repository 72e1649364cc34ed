# Creates the user UserName in the domain Domain (New-ADUser), in the OU OrgUnit (the Users
# container when none is given), with the account name samAccountName (UserName when none is
# given) and the profile path, home folder, job title, department and company given. With no
# password yet, the account starts disabled.
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $domain = Get-ADDomain -Identity $%id%Domain%id% -ErrorAction Stop
    $base = $domain.UsersContainer
    $ou = [GVCommon.ActiveDirectoryUtil]::CleanDNSpaces($%id%OrgUnit%id%)
    if ($ou) { if ($ou -notmatch '=') { $ou = "OU=$ou" }; if ($ou -notmatch 'DC=') { $ou += ',' + $domain.DistinguishedName }; $base = $ou }
    $name = $%id%UserName%id%
    $sam = $%id%samAccountName%id%
    if ([string]::IsNullOrEmpty($sam)) { $sam = $name }
    $user = New-ADUser -Name $name -SamAccountName $sam -UserPrincipalName ($sam + '@' + $domain.DNSRoot) -Path $base -ProfilePath $%id%ProfilePath%id% `
        -HomeDirectory $%id%HomeFolderPath%id% -Title $%id%JobTitle%id% -Department $%id%Department%id% -Company $%id%Company%id% `
        -Server $domain.DNSRoot -PassThru -ErrorAction Stop
    $msg = "Created the user " + $user.DistinguishedName
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not create the user " + $%id%UserName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
