# Looks up the site Site as the domain controller Computer knows it (this computer's domain when
# Computer is this computer or empty) (Get-ADReplicationSite), and logs it with its domain
# controllers; fails when there is no such site.
try {
    $computer = $%id%Computer%id%
    $server = @{}
    if ($computer -and @('.', 'localhost', '127.0.0.1', '::1', [Environment]::MachineName) -notcontains $computer) { $server.Server = $computer }
    $site = Get-ADReplicationSite -Identity $%id%Site%id% @server -ErrorAction Stop
    $name = $site.Name
    $dcs = @(Get-ADDomainController -Filter "Site -eq '$name'" @server -ErrorAction Stop | ForEach-Object { $_.HostName })
    $msg = "Found the site " + $site.DistinguishedName + " with the domain controllers " + ($dcs -join ', ')
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not find the site " + $%id%Site%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
