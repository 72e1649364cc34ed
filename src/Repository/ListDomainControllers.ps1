# The domain controllers of the domain Domain (Get-ADDomainController): name, distinguished name
# of the computer account and DNS name (FQDN) of each.
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $domain = Get-ADDomain -Identity $%id%Domain%id% -ErrorAction Stop
    $%id%ServerList%id% = @(Get-ADDomainController -Filter * -Server $domain.DNSRoot -ErrorAction Stop | ForEach-Object {
        [PSCustomObject]@{ Name = $_.Name; DistinguishedName = $_.ComputerObjectDN; FQDN = $_.HostName }
    })
    $msg = "Found " + $%id%ServerList%id%.Count + " domain controllers in " + $domain.DNSRoot
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the domain controllers of " + $%id%Domain%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
