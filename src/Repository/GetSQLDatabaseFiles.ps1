# The files of Database on the SQL Server Server: sys.database_files through Invoke-Sqlcmd of the
# SqlServer module, Windows authentication. Each item: FileId, Name (the logical name),
# PhysicalName, Type (ROWS, LOG, ...) and SizeMB.
class SqlDatabaseFileItem {
    [int]$FileId; [string]$Name; [string]$PhysicalName; [string]$Type; [double]$SizeMB
    [string] ToString() { return $this.Name + ' (' + $this.Type + ', ' + $this.SizeMB + ' MB): ' + $this.PhysicalName }
}
try {
    $rows = @(Invoke-Sqlcmd -ServerInstance $%id%Server%id% -Database $%id%Database%id% -ErrorAction Stop `
        -Query 'SELECT file_id, name, physical_name, type_desc, size FROM sys.database_files ORDER BY file_id')
    $%id%DataBaseFiles%id% = @($rows | ForEach-Object {
        [SqlDatabaseFileItem]@{ FileId = $_.file_id; Name = $_.name; PhysicalName = $_.physical_name; Type = $_.type_desc; SizeMB = [math]::Round($_.size * 8 / 1024, 2) }
    })
    $msg = "Found " + $rows.Count + " files of the database " + $%id%Database%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the files of the database " + $%id%Database%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
