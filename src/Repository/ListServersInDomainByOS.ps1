# The servers of the domain Domain running Windows 2000 Server (UseWin2k), Windows Server 2003
# (UseWin2k3), 2008 (UseWin2k8) or 2012 (UseWin2k12), each version included when its flag is True
# (Get-ADComputer): name, DNS name, operating system and distinguished name.
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $domain = Get-ADDomain -Identity $%id%Domain%id% -ErrorAction Stop
    $systems = @()
    if ($%id%UseWin2k%id% -eq 'True') { $systems += 'Windows 2000 Server*' }
    if ($%id%UseWin2k3%id% -eq 'True') { $systems += 'Windows Server 2003*' }
    if ($%id%UseWin2k8%id% -eq 'True') { $systems += 'Windows Server 2008*' }
    if ($%id%UseWin2k12%id% -eq 'True') { $systems += 'Windows Server 2012*' }
    $servers = @()
    if ($systems.Count -gt 0) {
        $filter = ($systems | ForEach-Object { "OperatingSystem -like '$_'" }) -join ' -or '
        $servers = @(Get-ADComputer -Filter $filter -Properties OperatingSystem, DNSHostName -Server $domain.DNSRoot -ErrorAction Stop)
    }
    $%id%ServerList%id% = @($servers | ForEach-Object {
        [PSCustomObject]@{ Name = $_.Name; DNSHostName = $_.DNSHostName; OperatingSystem = $_.OperatingSystem; DistinguishedName = $_.DistinguishedName }
    })
    $msg = "Found " + $servers.Count + " servers in " + $domain.DNSRoot + " running " + ($systems -join ', ')
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the servers of " + $%id%Domain%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
