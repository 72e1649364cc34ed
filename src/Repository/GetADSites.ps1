# The sites of the forest as the domain controller Computer knows them (this computer's domain
# when Computer is this computer or empty) (Get-ADReplicationSite).
try {
    $computer = $%id%Computer%id%
    $server = @{}
    if ($computer -and @('.', 'localhost', '127.0.0.1', '::1', [Environment]::MachineName) -notcontains $computer) { $server.Server = $computer }
    $%id%VolumeList%id% = @(Get-ADReplicationSite -Filter * @server -ErrorAction Stop | ForEach-Object {
        [PSCustomObject]@{ Name = $_.Name; Description = $_.Description; DistinguishedName = $_.DistinguishedName }
    })
    $msg = "Found " + $%id%VolumeList%id%.Count + " sites"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the sites known to " + $%id%Computer%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
