# Checks the consistency of the disk space allocation structures of Database on the SQL Server
# Server: DBCC CHECKALLOC through Invoke-Sqlcmd of the SqlServer module, Windows authentication.
# ActionResult: one item for each message DBCC reports (WITH TABLERESULTS): Result (OK, or Error
# for a message of severity above 10), Message, ObjectId, IndexId, PartitionId, AllocUnitId.
# Result is 1 when DBCC reports an error.
class DbccMessageItem {
    [string]$Result; [string]$Message; [int]$ObjectId; [int]$IndexId; [long]$PartitionId; [long]$AllocUnitId
    [string] ToString() { return $this.Result + ': ' + $this.Message }
}
try {
    $query = 'DBCC CHECKALLOC WITH TABLERESULTS'
    $rows = @(Invoke-Sqlcmd -ServerInstance $%id%Server%id% -Database $%id%Database%id% -Query $query -ErrorAction Stop)
    $%id%ActionResult%id% = @($rows | ForEach-Object {
        [DbccMessageItem]@{ Result = $(if ($_.Level -gt 10) { 'Error' } else { 'OK' }); Message = $_.MessageText
            ObjectId = $_.ObjectId; IndexId = $_.IndexId; PartitionId = $_.PartitionId; AllocUnitId = $_.AllocUnitId }
    })
    $errors = @($rows | Where-Object { $_.Level -gt 10 })
    if ($errors.Count -gt 0) { throw ($errors.Count.ToString() + " errors: " + (($errors | ForEach-Object { $_.MessageText }) -join '; ')) }
    $msg = "The allocation check of " + $%id%Database%id% + " found no errors"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "The allocation check of " + $%id%Database%id% + " failed: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
