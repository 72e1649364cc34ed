# This computer's domain (Get-ADDomain): the domain controller that answered, the domain's and
# forest's names, its functional level and the owners of its PDC, RID and infrastructure roles.
try {
    $domain = Get-ADDomain -ErrorAction Stop
    $%id%HostName%id% = (Get-ADDomainController -ErrorAction Stop).HostName
    $%id%DomainName%id% = $domain.DNSRoot
    $%id%ForestName%id% = $domain.Forest
    $%id%DomainMode%id% = [string]$domain.DomainMode
    $%id%DomainPDCRoleOwner%id% = $domain.PDCEmulator
    $%id%DomainRIDRoleOwner%id% = $domain.RIDMaster
    $%id%DomainInfrastructureRoleOwner%id% = $domain.InfrastructureMaster
    $msg = "Read the domain " + $domain.DNSRoot
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not read the domain: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
