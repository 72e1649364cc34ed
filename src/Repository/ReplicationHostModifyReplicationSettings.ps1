# Changes the Replica server settings of this Hyper-V host that are given (Set-VMReplicationServer):
# the default storage folder DefaultReplicationLocalPath, AllowReplicationFromAnyServer, and the
# health monitoring interval MonitoringIntervalTimeSpan and daily start MonitoringStartTime
# (time spans, such as 12:00:00 and 15:00:00).
try {
    $params = @{ ErrorAction = 'Stop' }
    if (-not [string]::IsNullOrEmpty($%id%DefaultReplicationLocalPath%id%)) { $params.DefaultStorageLocation = $%id%DefaultReplicationLocalPath%id% }
    $any = [string]$%id%AllowReplicationFromAnyServer%id%
    if ($any -ne '') { $params.ReplicationAllowedFromAnyServer = $any -eq 'True' }
    if (-not [string]::IsNullOrEmpty($%id%MonitoringIntervalTimeSpan%id%)) { $params.MonitoringInterval = [timespan]$%id%MonitoringIntervalTimeSpan%id% }
    if (-not [string]::IsNullOrEmpty($%id%MonitoringStartTime%id%)) { $params.MonitoringStartTime = [timespan]$%id%MonitoringStartTime%id% }
    if ($params.Count -eq 1) { throw "No Replica server setting was given" }
    Set-VMReplicationServer @params
    $msg = "Changed the Replica server settings " + (@($params.Keys | Where-Object { $_ -ne 'ErrorAction' }) -join ', ')
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not change the Replica server settings: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
