# The Count largest tables of Database on the SQL Server Server (all when Count is 0), largest
# first: sys.dm_db_partition_stats through Invoke-Sqlcmd of the SqlServer module, Windows
# authentication. Each item: Schema, Table, Rows, ReservedKB (all its pages), DataKB and IndexKB
# (the pages its data and its other indexes use).
class SqlTableSizeItem {
    [string]$Schema; [string]$Table; [long]$Rows; [long]$ReservedKB; [long]$DataKB; [long]$IndexKB
    [string] ToString() { return $this.Schema + '.' + $this.Table + ' (' + $this.Rows + ' rows, ' + $this.ReservedKB + ' KB)' }
}
try {
    $query = 'SELECT s.name AS SchemaName, t.name AS TableName,
        SUM(CASE WHEN p.index_id IN (0, 1) THEN p.row_count ELSE 0 END) AS [RowCount],
        SUM(p.reserved_page_count) * 8 AS ReservedKB,
        SUM(CASE WHEN p.index_id IN (0, 1) THEN p.used_page_count ELSE 0 END) * 8 AS DataKB,
        SUM(CASE WHEN p.index_id > 1 THEN p.used_page_count ELSE 0 END) * 8 AS IndexKB
        FROM sys.dm_db_partition_stats AS p
        JOIN sys.tables AS t ON t.object_id = p.object_id
        JOIN sys.schemas AS s ON s.schema_id = t.schema_id
        GROUP BY s.name, t.name ORDER BY ReservedKB DESC, TableName'
    $rows = @(Invoke-Sqlcmd -ServerInstance $%id%Server%id% -Database $%id%Database%id% -Query $query -ErrorAction Stop)
    $count = [int][double]$%id%Count%id%
    if ($count -gt 0) { $rows = @($rows | Select-Object -First $count) }
    $%id%TableList%id% = @($rows | ForEach-Object {
        [SqlTableSizeItem]@{ Schema = $_.SchemaName; Table = $_.TableName; Rows = $_.RowCount; ReservedKB = $_.ReservedKB; DataKB = $_.DataKB; IndexKB = $_.IndexKB }
    })
    $msg = "Listed the " + $rows.Count + " largest tables of the database " + $%id%Database%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the tables of the database " + $%id%Database%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
