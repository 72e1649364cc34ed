# Runs SQLQuery on Database of the SQL Server Server (Invoke-Sqlcmd of the SqlServer module),
# connected as ConnectToDatabase connects: Server is computer or computer\instance, this computer
# when it is empty and IsLocal is True; through the named pipe Pipe or Protocol when given; the
# SQL Server login User/Password with SqlAuthentication, Windows authentication otherwise.
# ResultSet: one line per row returned, its columns joined by OutputDelimiter (a comma when empty).
try {
    $server = [string]$%id%Server%id%
    if ($server -eq '' -and $%id%IsLocal%id% -eq 'True') { $server = '.' }
    $instance = $server.Split('\', 2)[1]
    $pipe = [string]$%id%Pipe%id%
    $protocol = [string]$%id%Protocol%id%
    if ($pipe -ne '') {
        $pipe = $pipe.TrimStart('\')
        if ($pipe -notmatch '\\pipe\\') { $pipe += '\pipe\' + $(if ($instance) { 'MSSQL$' + $instance + '\' }) + 'sql\query' }
        $server = 'np:\\' + $pipe
    } elseif ($protocol -ne '') {
        $server = $protocol + ':' + $server
    }
    $params = @{ ServerInstance = $server; Database = $%id%Database%id%; ErrorAction = 'Stop' }
    if ($%id%SqlAuthentication%id% -eq 'True' -and -not [string]::IsNullOrEmpty($%id%User%id%)) {
        $params.Username = $%id%User%id%
        $params.Password = $%id%Password%id%
    }
    $delimiter = [string]$%id%OutputDelimiter%id%
    if ($delimiter -eq '') { $delimiter = ',' }
    $rows = @(Invoke-Sqlcmd @params -Query $%id%SQLQuery%id%)
    $%id%ResultSet%id% = @($rows | ForEach-Object { ($_.ItemArray | ForEach-Object { [string]$_ }) -join $delimiter })
    $msg = "The query on " + $%id%Database%id% + " returned " + $rows.Count + " rows"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not run the query on " + $%id%Database%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
