# Deletes the computer account given by its distinguished name ComputerDistinguishedName, or else
# by its name ComputerName, from the domain Domain (Remove-ADComputer).
$who = @($%id%ComputerDistinguishedName%id%, $%id%ComputerName%id%) | Where-Object { $_ } | Select-Object -First 1
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $domain = Get-ADDomain -Identity $%id%Domain%id% -ErrorAction Stop
    $id = [GVCommon.ActiveDirectoryUtil]::CleanDNSpaces($%id%ComputerDistinguishedName%id%)
    if ([string]::IsNullOrEmpty($id)) { $id = $%id%ComputerName%id% }
    if ([string]::IsNullOrEmpty($id)) { throw 'No computer name or distinguished name is given' }
    $computer = Get-ADComputer -Identity $id -Server $domain.DNSRoot -ErrorAction Stop
    Remove-ADComputer -Identity $computer -Server $domain.DNSRoot -Confirm:$false -ErrorAction Stop
    $msg = "Deleted the computer account " + $computer.DistinguishedName
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not delete the computer account " + $who + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
