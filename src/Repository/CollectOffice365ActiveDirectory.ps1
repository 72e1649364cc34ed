# Collects the domain DomainName of the Office 365 tenant's online directory (module MSOnline) for
# the results cache: the domain, its users, the tenant's groups and the groups' user and group
# members, each with the GUIDs the cache keys them by. The domain has no GUID of its own in the
# directory: its GUID is made from its name, so that it stays the same from run to run.
try {
    Import-Module MSOnline -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-MsolService -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ErrorAction Stop
    $domain = Get-MsolDomain -DomainName $%id%DomainName%id% -ErrorAction Stop
    $company = Get-MsolCompanyInformation -ErrorAction Stop
    $hash = [System.Security.Cryptography.MD5]::Create().ComputeHash([System.Text.Encoding]::UTF8.GetBytes($domain.Name.ToLowerInvariant()))
    $domainGuid = ([guid]::new($hash)).ToString()
    $%id%Domain%id% = [pscustomobject]@{ Name = $domain.Name; ObjectGUID = $domainGuid
        Description = [string]$domain.Status + " domain of " + $company.DisplayName; IsOffice365 = 'True' }
    $%id%Users%id% = @(Get-MsolUser -All -DomainName $domain.Name -ErrorAction Stop | ForEach-Object {
        [pscustomobject]@{ DomainGuid = $domainGuid; DisplayName = $_.DisplayName; ObjectGuid = [string]$_.ObjectId; Email = $_.UserPrincipalName
            ManagerGuid = $null; City = $_.City; Country = $_.Country; State = $_.State; StreetAddress = $_.StreetAddress
            PostalCode = $_.PostalCode; PostalBox = $null; JobTitle = $_.Title; Company = $company.DisplayName; Department = $_.Department } })
    $groups = @(Get-MsolGroup -All -ErrorAction Stop)
    $%id%Groups%id% = @($groups | ForEach-Object { [pscustomobject]@{ DomainGuid = $domainGuid; Name = $_.DisplayName; ObjectGuid = [string]$_.ObjectId } })
    $userIds = @($%id%Users%id% | ForEach-Object ObjectGuid)
    $groupUsers = @(); $groupGroups = @()
    foreach ($group in $groups) {
        foreach ($member in Get-MsolGroupMember -GroupObjectId $group.ObjectId -All -ErrorAction Stop) {
            $link = [pscustomobject]@{ DomainGuid = $domainGuid; GroupGuid = [string]$group.ObjectId; MemberGuid = [string]$member.ObjectId }
            if ($member.GroupMemberType -eq 'Group') { $groupGroups += $link } elseif ($userIds -contains $link.MemberGuid) { $groupUsers += $link }
        }
    }
    $%id%Group_Users%id% = $groupUsers
    $%id%Group_Groups%id% = $groupGroups
    $%id%ResultString%id% = "Collected the domain " + $domain.Name + ": " + $%id%Users%id%.Count + " users, " + $groups.Count + " groups"
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not collect the Office 365 domain " + $%id%DomainName%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
@{ Domain = $%id%Domain%id%; Users = $%id%Users%id%; Groups = $%id%Groups%id%; Group_Users = $%id%Group_Users%id%; Group_Groups = $%id%Group_Groups%id%
    ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
