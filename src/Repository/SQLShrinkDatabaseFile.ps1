# Shrinks the file FileName (its logical name; the first data file when empty) of Database on the
# SQL Server Server to TargetSize MB (its size at creation when empty), with TruncateOption
# NOTRUNCATE or TRUNCATEONLY when given: DBCC SHRINKFILE through Invoke-Sqlcmd of the SqlServer
# module, Windows authentication. The outputs are those DBCC reports (sizes in 8-KB pages): DbId,
# FileID, CurrentSize, MinimumSize, UsedPages, EstimatedPages.
try {
    $server = $%id%Server%id%
    $database = $%id%Database%id%
    $files = @(Invoke-Sqlcmd -ServerInstance $server -Database $database -Query 'SELECT file_id, name, type_desc FROM sys.database_files ORDER BY file_id' -ErrorAction Stop)
    $name = [string]$%id%FileName%id%
    $file = if ($name -eq '') { $files | Where-Object { $_.type_desc -eq 'ROWS' } | Select-Object -First 1 } else { $files | Where-Object { $_.name -eq $name } | Select-Object -First 1 }
    if (-not $file) { throw ("The database " + $database + " has no file " + $name) }
    $arguments = @([string][int]$file.file_id)
    if (-not [string]::IsNullOrEmpty($%id%TargetSize%id%)) { $arguments += [string][int]$%id%TargetSize%id% }
    $option = ([string]$%id%TruncateOption%id%).Trim().ToUpperInvariant()
    if ($option -ne '') {
        if ($option -notin 'NOTRUNCATE', 'TRUNCATEONLY') { throw ("Unknown truncate option " + $option) }
        $arguments += $option
    }
    $rows = @(Invoke-Sqlcmd -ServerInstance $server -Database $database -Query ('DBCC SHRINKFILE (' + ($arguments -join ', ') + ')') -ErrorAction Stop)
    if ($rows.Count -gt 0) {
        $%id%DbId%id% = [int]$rows[0].DbId
        $%id%FileID%id% = [int]$rows[0].FileId
        $%id%CurrentSize%id% = [int]$rows[0].CurrentSize
        $%id%MinimumSize%id% = [int]$rows[0].MinimumSize
        $%id%UsedPages%id% = [int]$rows[0].UsedPages
        $%id%EstimatedPages%id% = [int]$rows[0].EstimatedPages
    }
    $msg = "Shrank the file " + $file.name + " of the database " + $database + " to " + ($rows | ForEach-Object { $_.CurrentSize }) + " pages"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not shrink the file " + $%id%FileName%id% + " of the database " + $%id%Database%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
