# The servers of the domain Domain: its computer accounts with a server operating system
# (Get-ADComputer): name, DNS name, operating system and distinguished name.
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $domain = Get-ADDomain -Identity $%id%Domain%id% -ErrorAction Stop
    $%id%ServerList%id% = @(Get-ADComputer -Filter "OperatingSystem -like '*Server*'" -Properties OperatingSystem, DNSHostName `
        -Server $domain.DNSRoot -ErrorAction Stop | ForEach-Object {
        [PSCustomObject]@{ Name = $_.Name; DNSHostName = $_.DNSHostName; OperatingSystem = $_.OperatingSystem; DistinguishedName = $_.DistinguishedName }
    })
    $msg = "Found " + $%id%ServerList%id%.Count + " servers in " + $domain.DNSRoot
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the servers of " + $%id%Domain%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
