# The SQL Server instances of Computer, as its services (Get-Service): MSSQLSERVER for the
# default instance and MSSQL$<name> for each named one. Each item: Service, State (the service's
# status) and Instance (the instance name).
class SqlInstanceItem {
    [string]$Service; [string]$State; [string]$Instance
    [string] ToString() { return $this.Instance + ' (' + $this.State + ')' }
}
try {
    $computer = [string]$%id%Computer%id%
    if ($computer -eq '') { $computer = '.' }
    $found = @(Get-Service -ComputerName $computer -Name 'MSSQL*' -ErrorAction Stop | Where-Object { $_.Name -eq 'MSSQLSERVER' -or $_.Name -like 'MSSQL$*' })
    $%id%InstanceList%id% = @($found | ForEach-Object {
        [SqlInstanceItem]@{ Service = $_.Name; State = [string]$_.Status; Instance = $(if ($_.Name -eq 'MSSQLSERVER') { 'MSSQLSERVER' } else { $_.Name.Substring(6) }) }
    })
    $msg = "Found " + $found.Count + " SQL Server instances on " + $computer
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the SQL Server instances of " + $%id%Computer%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
