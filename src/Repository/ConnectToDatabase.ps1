# Connects to Database on the SQL Server Server (Invoke-Sqlcmd of the SqlServer module) and
# checks that the connection answers. The connection is built as the inputs say: Server is
# computer or computer\instance, this computer when it is empty and IsLocal is True; through the
# named pipe Pipe when one is given (a full \\computer\pipe\... path, or else the instance's own
# pipe on the computer Pipe names, '.' or '\\.' for this one), otherwise through Protocol (tcp,
# np, lpc, rpc) when one is given. With SqlAuthentication and a User, the SQL Server login User
# signs in with Password; otherwise Windows authentication signs in as the account the agent runs
# as.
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
    Invoke-Sqlcmd @params -Query 'SELECT 1 AS Connected' | Out-Null
    $msg = "Connected to the database " + $%id%Database%id% + " on " + $server
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not connect to the database " + $%id%Database%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
