# The databases of the SQL Server instance InstanceName (the default instance when empty) on
# Computer: sys.databases through Invoke-Sqlcmd of the SqlServer module, Windows authentication.
# Each item: Database and Instance, the names the results cache keys them by.
class SqlDatabaseItem {
    [string]$Database; [string]$Instance
    [string] ToString() { return $this.Instance + '/' + $this.Database }
}
try {
    $instance = [string]$%id%InstanceName%id%
    if ($instance -eq '') { $instance = 'MSSQLSERVER' }
    $server = $%id%Computer%id%
    if ($instance -ne 'MSSQLSERVER') { $server += '\' + $instance }
    $rows = @(Invoke-Sqlcmd -ServerInstance $server -Database 'master' -Query 'SELECT name FROM sys.databases ORDER BY database_id' -ErrorAction Stop)
    $%id%DatabaseList%id% = @($rows | ForEach-Object { [SqlDatabaseItem]@{ Database = $_.name; Instance = $instance } })
    $msg = "Found " + $rows.Count + " databases on " + $server
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the databases of " + $%id%Computer%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
