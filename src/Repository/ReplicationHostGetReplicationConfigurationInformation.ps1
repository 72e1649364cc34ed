# The Replica server settings of this Hyper-V host (Get-VMReplicationServer): whether it receives
# replication and from which servers, its authentication, storage and monitoring settings
# (MonitoringInterval and MonitoringStartTime as hh:mm:ss), its status and authorization entries.
try {
    $server = Get-VMReplicationServer -ErrorAction Stop
    $%id%ReplicationEnabled%id% = $server.ReplicationEnabled
    $%id%ReplicationAllowedFromAnyServer%id% = $server.ReplicationAllowedFromAnyServer
    $%id%AllowedAuthenticationType%id% = [string]$server.AllowedAuthenticationType
    $%id%KerberosAuthenticationPort%id% = $server.KerberosAuthenticationPort
    $%id%MonitoringInterval%id% = $server.MonitoringInterval.ToString()
    $%id%MonitoringStartTime%id% = $server.MonitoringStartTime.ToString()
    $%id%DefaultStorageLocation%id% = $server.DefaultStorageLocation
    $%id%OperationalStatus%id% = @($server.OperationalStatus | ForEach-Object { [string]$_ })
    $%id%StatusDescriptions%id% = @($server.StatusDescriptions)
    $%id%AuthorizationEntries%id% = @($server.AuthorizationEntries)
    $msg = "Read the Replica server settings of " + $server.ComputerName + ", replication enabled: " + $server.ReplicationEnabled
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not read the Replica server settings: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
