# The domain controller that serves Computer (Get-ADDomainController -Discover; another computer
# is asked over PowerShell remoting): its name, address, site, operating system, domain, forest,
# roles and partitions.
try {
    $computer = $%id%Computer%id%
    if ([string]::IsNullOrEmpty($computer) -or @('.', 'localhost', '127.0.0.1', '::1', [Environment]::MachineName) -contains $computer) {
        $dc = Get-ADDomainController -Discover -ErrorAction Stop
    } else {
        $dc = Invoke-Command -ComputerName $computer -ScriptBlock { Get-ADDomainController -Discover -ErrorAction Stop } -ErrorAction Stop
    }
    $%id%Name%id% = $dc.HostName
    $%id%IPAddress%id% = [string]$dc.IPv4Address
    $%id%SiteName%id% = $dc.Site
    $%id%OSVersion%id% = $dc.OperatingSystem + ' ' + $dc.OperatingSystemVersion
    $%id%Domain%id% = $dc.Domain
    $%id%Forest%id% = $dc.Forest
    $%id%Roles%id% = @($dc.OperationMasterRoles) -join ', '
    $%id%Partitions%id% = @($dc.Partitions) -join '; '
    $msg = "The domain controller of " + $computer + " is " + $dc.HostName
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not find the domain controller of " + $%id%Computer%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
