# The global catalog servers of this computer's domain (Get-ADDomainController): name, DNS name,
# site and address of each, and how many there are.
try {
    $gcs = @(Get-ADDomainController -Filter 'IsGlobalCatalog -eq $true' -ErrorAction Stop | ForEach-Object {
        [PSCustomObject]@{ Name = $_.Name; HostName = $_.HostName; Site = $_.Site; IPv4Address = $_.IPv4Address }
    })
    $%id%ForestGCArray%id% = $gcs
    $%id%ForestGCArrayRowCount%id% = $gcs.Count
    $msg = "Found " + $gcs.Count + " global catalog servers"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the global catalog servers: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
