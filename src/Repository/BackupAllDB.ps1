# Backs up every database of the SQL Server instance Instance (MSSQLSERVER is the default
# instance) on Server (this computer when empty) except tempdb, which SQL Server cannot back up:
# BACKUP DATABASE through Invoke-Sqlcmd of the SqlServer module, each to <name>_<date>_<time>.bak
# in the instance's default backup folder. The SQL Server login User signs in with Password when
# a User is given, Windows authentication otherwise.
try {
    $server = [string]$%id%Server%id%
    if ($server -eq '') { $server = '.' }
    $instance = [string]$%id%Instance%id%
    if ($instance -ne '' -and $instance -ne 'MSSQLSERVER') { $server += '\' + $instance }
    $params = @{ ServerInstance = $server; Database = 'master'; ErrorAction = 'Stop' }
    if (-not [string]::IsNullOrEmpty($%id%User%id%)) {
        $params.Username = $%id%User%id%
        $params.Password = $%id%Password%id%
    }
    $names = @(Invoke-Sqlcmd @params -Query "SELECT name FROM sys.databases WHERE name <> 'tempdb' ORDER BY database_id" | ForEach-Object { $_.name })
    $stamp = Get-Date -Format 'yyyyMMdd_HHmmss'
    foreach ($name in $names) {
        $query = 'BACKUP DATABASE [' + $name.Replace(']', ']]') + "] TO DISK = N'" + ($name + '_' + $stamp + '.bak').Replace("'", "''") + "'"
        Invoke-Sqlcmd @params -Query $query | Out-Null
        $msg = "Backed up the database " + $name
        Log(1, $msg)
    }
    $msg = "Backed up " + $names.Count + " databases of " + $server
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not back up the databases of " + $%id%Server%id% + " " + $%id%Instance%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
