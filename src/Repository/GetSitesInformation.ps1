# The sites of the forest (Get-ADReplicationSite): name, description and distinguished name of
# each, and how many there are.
try {
    $sites = @(Get-ADReplicationSite -Filter * -ErrorAction Stop | ForEach-Object {
        [PSCustomObject]@{ Name = $_.Name; Description = $_.Description; DistinguishedName = $_.DistinguishedName }
    })
    $%id%ForestSitesArray%id% = $sites
    $%id%ForestSitesArrayRowCount%id% = $sites.Count
    $msg = "The forest has " + $sites.Count + " sites"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the sites: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
