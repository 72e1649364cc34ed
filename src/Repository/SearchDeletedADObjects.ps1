# The deleted objects of the domain Domain of the type AccountType (User, Computer, Group, or all
# when empty or All), as they are kept in the deleted objects container (Get-ADObject
# -IncludeDeletedObjects): their former name and place, class, deletion time and GUID.
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $domain = Get-ADDomain -Identity $%id%Domain%id% -ErrorAction Stop
    $filter = 'isDeleted -eq $true'
    $type = [string]$%id%AccountType%id%
    if ($type -and $type -ne 'All') { $filter += " -and ObjectClass -eq '" + $type.ToLowerInvariant() + "'" }
    $deleted = @(Get-ADObject -Filter $filter -IncludeDeletedObjects -Properties 'msDS-LastKnownRDN', LastKnownParent, whenChanged `
        -Server $domain.DNSRoot -ErrorAction Stop)
    $%id%DeletedObjects%id% = @($deleted | ForEach-Object {
        [PSCustomObject]@{ Name = $_.'msDS-LastKnownRDN'; ObjectClass = $_.ObjectClass; LastKnownParent = $_.LastKnownParent
            Deleted = $_.whenChanged; ObjectGUID = $_.ObjectGUID }
    })
    $msg = "Found " + $deleted.Count + " deleted objects in " + $domain.DNSRoot
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not search the deleted objects of " + $%id%Domain%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
