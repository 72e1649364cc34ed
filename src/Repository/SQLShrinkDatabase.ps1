# Shrinks the files of Database on the SQL Server Server, leaving TargetSize percent of free space
# (as far as they go when empty), with TruncateOption NOTRUNCATE or TRUNCATEONLY when given:
# DBCC SHRINKDATABASE through Invoke-Sqlcmd of the SqlServer module, Windows authentication.
# The outputs are those DBCC reports for the first file (sizes in 8-KB pages): DbId, FileID,
# CurrentSize, MinimumSize, UsedPages, EstimatedPages.
try {
    $arguments = @('0')
    if (-not [string]::IsNullOrEmpty($%id%TargetSize%id%)) { $arguments += [string][int]$%id%TargetSize%id% }
    $option = ([string]$%id%TruncateOption%id%).Trim().ToUpperInvariant()
    if ($option -ne '') {
        if ($option -notin 'NOTRUNCATE', 'TRUNCATEONLY') { throw ("Unknown truncate option " + $option) }
        $arguments += $option
    }
    $rows = @(Invoke-Sqlcmd -ServerInstance $%id%Server%id% -Database $%id%Database%id% -Query ('DBCC SHRINKDATABASE (' + ($arguments -join ', ') + ')') -ErrorAction Stop)
    if ($rows.Count -gt 0) {
        $%id%DbId%id% = [int]$rows[0].DbId
        $%id%FileID%id% = [int]$rows[0].FileId
        $%id%CurrentSize%id% = [int]$rows[0].CurrentSize
        $%id%MinimumSize%id% = [int]$rows[0].MinimumSize
        $%id%UsedPages%id% = [int]$rows[0].UsedPages
        $%id%EstimatedPages%id% = [int]$rows[0].EstimatedPages
    }
    $msg = "Shrank the database " + $%id%Database%id% + " to " + ($rows | ForEach-Object { $_.CurrentSize }) + " pages"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not shrink the database " + $%id%Database%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
