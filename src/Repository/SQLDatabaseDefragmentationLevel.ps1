# The fragmentation of the indexes of Database on the SQL Server Server, of the table Table only
# when one is given (schema.table or table): sys.dm_db_index_physical_stats through Invoke-Sqlcmd
# of the SqlServer module, Windows authentication. Each item: SchemaName, ObjectName, IndexName,
# IndexType, Partition, FragmentationPercent, PageCount, AverageRowSize, CompressedPages.
class SqlIndexFragmentationItem {
    [string]$SchemaName; [string]$ObjectName; [string]$IndexName; [string]$IndexType; [int]$Partition
    [decimal]$FragmentationPercent; [long]$PageCount; [decimal]$AverageRowSize; [long]$CompressedPages
    [string] ToString() { return $this.ObjectName + '.' + $this.IndexName + ' (' + $this.IndexType + '): ' + $this.FragmentationPercent + '%' }
}
try {
    $query = "SELECT s.name AS SchemaName, t.name AS ObjectName, i.name AS IndexName, ps.index_type_desc AS IndexType,
        ps.partition_number AS [Partition], ps.avg_fragmentation_in_percent AS FragmentationPercent, ps.page_count AS PageCount,
        ps.avg_record_size_in_bytes AS AverageRowSize, ps.compressed_page_count AS CompressedPages
        FROM sys.dm_db_index_physical_stats(DB_ID(), NULL, NULL, NULL, 'SAMPLED') AS ps
        JOIN sys.tables AS t ON t.object_id = ps.object_id
        JOIN sys.schemas AS s ON s.schema_id = t.schema_id
        LEFT JOIN sys.indexes AS i ON i.object_id = ps.object_id AND i.index_id = ps.index_id
        WHERE t.is_ms_shipped = 0 ORDER BY ps.avg_fragmentation_in_percent DESC, t.name, ps.index_id"
    $rows = @(Invoke-Sqlcmd -ServerInstance $%id%Server%id% -Database $%id%Database%id% -Query $query -ErrorAction Stop)
    $table = ([string]$%id%Table%id%).Replace('[', '').Replace(']', '')
    if ($table -ne '') {
        $rows = @($rows | Where-Object { $_.ObjectName -eq $table -or ($_.SchemaName + '.' + $_.ObjectName) -eq $table })
        if ($rows.Count -eq 0) { throw ("Cannot find the table " + $table) }
    }
    $%id%IndexDefragList%id% = @($rows | ForEach-Object {
        [SqlIndexFragmentationItem]@{ SchemaName = $_.SchemaName; ObjectName = $_.ObjectName; IndexName = $_.IndexName; IndexType = $_.IndexType
            Partition = $_.Partition; FragmentationPercent = [math]::Round([double]$_.FragmentationPercent, 2); PageCount = $_.PageCount
            AverageRowSize = [math]::Round([double]$_.AverageRowSize, 2); CompressedPages = $_.CompressedPages }
    })
    $msg = "Read the fragmentation of " + $rows.Count + " indexes of the database " + $%id%Database%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not read the fragmentation of the database " + $%id%Database%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
