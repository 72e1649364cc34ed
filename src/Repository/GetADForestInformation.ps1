# The forest of this computer's domain (Get-ADForest, Get-ADRootDSE): its functional level, root
# domain, schema partition and the owners of the schema and domain naming master roles.
try {
    $forest = Get-ADForest -ErrorAction Stop
    $%id%ForestMode%id% = [string]$forest.ForestMode
    $%id%RootDomain%id% = $forest.RootDomain
    $%id%Schema%id% = (Get-ADRootDSE -ErrorAction Stop).schemaNamingContext
    $%id%SchemaRoleOwner%id% = $forest.SchemaMaster
    $%id%NamingRoleOwner%id% = $forest.DomainNamingMaster
    $msg = "Read the forest " + $forest.Name
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not read the forest: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
