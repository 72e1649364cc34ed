# The accounts of the domain Domain, in the OU OrgUnit and below it when one is given, of the
# type AccountType (User, Computer, or both when empty or All), that are expired (AccountExpired),
# disabled (AccountDisabled) or locked out (LockedAccount): those matching any criterion set, or
# every account when none is set (Search-ADAccount, Get-ADUser, Get-ADComputer).
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $domain = Get-ADDomain -Identity $%id%Domain%id% -ErrorAction Stop
    $base = $domain.DistinguishedName
    $ou = [GVCommon.ActiveDirectoryUtil]::CleanDNSpaces($%id%OrgUnit%id%)
    if ($ou) { if ($ou -notmatch '=') { $ou = "OU=$ou" }; if ($ou -notmatch 'DC=') { $ou += ",$base" }; $base = $ou }
    $common = @{ SearchBase = $base; Server = $domain.DNSRoot; ErrorAction = 'Stop' }
    $type = [string]$%id%AccountType%id%
    $only = @{}
    if ($type -like 'User*') { $only.UsersOnly = $true } elseif ($type -like 'Computer*') { $only.ComputersOnly = $true }
    $criteria = @()
    if ($%id%AccountExpired%id% -eq 'True') { $criteria += @{ AccountExpired = $true } }
    if ($%id%AccountDisabled%id% -eq 'True') { $criteria += @{ AccountDisabled = $true } }
    if ($%id%LockedAccount%id% -eq 'True') { $criteria += @{ LockedOut = $true } }
    if ($criteria.Count -gt 0) {
        $found = @($criteria | ForEach-Object { $criterion = $_; Search-ADAccount @criterion @only @common })
    } else {
        $found = @(if (-not $only.ComputersOnly) { Get-ADUser -Filter * @common }) + @(if (-not $only.UsersOnly) { Get-ADComputer -Filter * @common })
    }
    $%id%AccountList%id% = @($found | Sort-Object -Property DistinguishedName -Unique | ForEach-Object {
        [PSCustomObject]@{ Name = $_.Name; SamAccountName = $_.SamAccountName; ObjectClass = $_.ObjectClass; Enabled = $_.Enabled
            LockedOut = $_.LockedOut; AccountExpirationDate = $_.AccountExpirationDate; DistinguishedName = $_.DistinguishedName }
    })
    $msg = "Found " + $%id%AccountList%id%.Count + " accounts under $base"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not search the accounts of " + $%id%Domain%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
