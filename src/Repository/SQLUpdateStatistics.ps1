# Updates the statistics of the table Table (schema.table or table; every table when empty) of
# Database on the SQL Server Server: UPDATE STATISTICS through Invoke-Sqlcmd of the SqlServer
# module, Windows authentication. IndexType All, Columns or Index says which statistics (ALL,
# COLUMNS, INDEX); ScanType Full reads every row (FULLSCAN), Sample reads SampleSize PERCENT or
# ROWS as SampleParam says (Percent when empty), Resample reads as many as last time (RESAMPLE).
try {
    $server = $%id%Server%id%
    $database = $%id%Database%id%
    $which = switch ([string]$%id%IndexType%id%) { 'Columns' { 'COLUMNS' } 'Index' { 'INDEX' } default { 'ALL' } }
    $scan = switch ([string]$%id%ScanType%id%) {
        'Sample' { 'SAMPLE ' + [int]$%id%SampleSize%id% + $(if ($%id%SampleParam%id% -eq 'Rows') { ' ROWS' } else { ' PERCENT' }) }
        'Resample' { 'RESAMPLE' }
        default { 'FULLSCAN' }
    }
    $table = [string]$%id%Table%id%
    if ($table -ne '') {
        $tables = @(, @($table.Split('.') | ForEach-Object { $_.Trim().TrimStart('[').TrimEnd(']') }))
    } else {
        $query = 'SELECT s.name AS SchemaName, t.name AS TableName FROM sys.tables AS t JOIN sys.schemas AS s ON s.schema_id = t.schema_id ORDER BY t.name'
        $tables = @(Invoke-Sqlcmd -ServerInstance $server -Database $database -Query $query -ErrorAction Stop | ForEach-Object { , @($_.SchemaName, $_.TableName) })
    }
    foreach ($parts in $tables) {
        $name = ($parts | ForEach-Object { '[' + $_.Replace(']', ']]') + ']' }) -join '.'
        Invoke-Sqlcmd -ServerInstance $server -Database $database -Query ('UPDATE STATISTICS ' + $name + ' WITH ' + $scan + ', ' + $which) -ErrorAction Stop | Out-Null
    }
    $msg = "Updated the statistics of " + $tables.Count + " tables in " + $database + " (" + $scan + ", " + $which + ")"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not update the statistics of " + $%id%Database%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
