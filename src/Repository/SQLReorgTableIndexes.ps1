# Reorganizes all the indexes of the table Table (schema.table or table) of Database on the SQL
# Server Server: ALTER INDEX ALL ... REORGANIZE through Invoke-Sqlcmd of the SqlServer module, Windows
# authentication. ActionResult: the table's indexes afterwards (sys.dm_db_index_physical_stats),
# each item: Index, IndexType, FragmentationPercent, PageCount.
class SqlIndexItem {
    [string]$Index; [string]$IndexType; [decimal]$FragmentationPercent; [long]$PageCount
    [string] ToString() { return $this.Index + ' (' + $this.IndexType + '): ' + $this.FragmentationPercent + '%' }
}
try {
    $parts = @(([string]$%id%Table%id%).Split('.') | ForEach-Object { $_.Trim().TrimStart('[').TrimEnd(']') })
    $table = ($parts | ForEach-Object { '[' + $_.Replace(']', ']]') + ']' }) -join '.'
    Invoke-Sqlcmd -ServerInstance $%id%Server%id% -Database $%id%Database%id% -Query ('ALTER INDEX ALL ON ' + $table + ' REORGANIZE') -ErrorAction Stop | Out-Null
    $query = "SELECT s.name AS SchemaName, t.name AS TableName, i.name AS IndexName, ps.index_type_desc AS IndexType,
        ps.avg_fragmentation_in_percent AS FragmentationPercent, ps.page_count AS PageCount
        FROM sys.dm_db_index_physical_stats(DB_ID(), NULL, NULL, NULL, 'LIMITED') AS ps
        JOIN sys.tables AS t ON t.object_id = ps.object_id
        JOIN sys.schemas AS s ON s.schema_id = t.schema_id
        JOIN sys.indexes AS i ON i.object_id = ps.object_id AND i.index_id = ps.index_id ORDER BY ps.index_id"
    $rows = @(Invoke-Sqlcmd -ServerInstance $%id%Server%id% -Database $%id%Database%id% -Query $query -ErrorAction Stop |
        Where-Object { $_.TableName -eq $parts[-1] -and ($parts.Count -eq 1 -or $_.SchemaName -eq $parts[0]) })
    $%id%ActionResult%id% = @($rows | ForEach-Object {
        [SqlIndexItem]@{ Index = $_.IndexName; IndexType = $_.IndexType; FragmentationPercent = [math]::Round([double]$_.FragmentationPercent, 2); PageCount = $_.PageCount }
    })
    $msg = "Reorganized the " + $rows.Count + " indexes of " + $table + " in " + $%id%Database%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not reorganize the indexes of " + $%id%Table%id% + " in " + $%id%Database%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
