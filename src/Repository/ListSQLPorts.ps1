# The TCP ports the SQL Server instances of Computer listen on, as SQL Server keeps them in the
# registry (reg query): for each instance under Instance Names\SQL, the TcpPort (static) and
# TcpDynamicPorts values of its SuperSocketNetLib\Tcp\IPAll key. Each item: Instance, Port and
# Dynamic (True for a dynamic port).
class SqlPortItem {
    [string]$Instance; [decimal]$Port; [bool]$Dynamic
    [string] ToString() { return $this.Instance + ':' + $this.Port }
}
function Read-RegistryValues([string]$Key) {
    $out = @(reg query $Key 2>&1 | ForEach-Object { [string]$_ })
    if ($LASTEXITCODE -ne 0) { throw (($out | Out-String).Trim()) }
    foreach ($line in $out) {
        if ($line -match '^ {4}(\S.*?) {4}REG_\w+(?: {4}(.*))?$') { [PSCustomObject]@{ Name = $Matches[1]; Data = ([string]$Matches[2]).Trim() } }
    }
}
try {
    $computer = [string]$%id%Computer%id%
    $root = 'HKLM\SOFTWARE\Microsoft\Microsoft SQL Server'
    if (@('', '.', 'localhost', [Environment]::MachineName) -notcontains $computer) { $root = '\\' + $computer + '\' + $root }
    $ports = @(foreach ($instance in Read-RegistryValues ($root + '\Instance Names\SQL')) {
        foreach ($value in Read-RegistryValues ($root + '\' + $instance.Data + '\MSSQLServer\SuperSocketNetLib\Tcp\IPAll')) {
            if ($value.Name -notin 'TcpPort', 'TcpDynamicPorts') { continue }
            foreach ($port in $value.Data.Split(',')) {
                if ($port.Trim() -notin '', '0') { [SqlPortItem]@{ Instance = $instance.Name; Port = [decimal]$port.Trim(); Dynamic = $value.Name -eq 'TcpDynamicPorts' } }
            }
        }
    })
    $%id%PortList%id% = $ports
    $msg = "Found " + $ports.Count + " SQL Server ports on " + $computer
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the SQL Server ports of " + $%id%Computer%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
