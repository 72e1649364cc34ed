# Writes one entry to the event log LogName on Computer (Write-EventLog). A source that is not
# registered yet is first registered for that log, creating the log when it does not exist.
try {
    $computer = $%id%Computer%id%
    if ([string]::IsNullOrEmpty($computer)) { $computer = '.' }
    $logName = $%id%LogName%id%
    $source = $%id%Source%id%
    try {
        New-EventLog -ComputerName $computer -LogName $logName -Source $source -ErrorAction Stop
        $msg = "Registered the source " + $source + " for the event log " + $logName
        Log(2, $msg)
    } catch {
        if ($_.Exception.Message -notmatch 'already registered') { throw }
    }
    $category = $%id%Category%id%
    if ([string]::IsNullOrEmpty($category)) { $category = '0' }
    $params = @{
        ComputerName = $computer; LogName = $logName; Source = $source; Message = $%id%Message%id%
        EntryType = $%id%Type%id%; EventId = [int]$%id%EventId%id%; Category = [int16]$category; ErrorAction = 'Stop'
    }
    $data = $%id%Data%id%
    if (-not [string]::IsNullOrEmpty($data)) { $params.RawData = [System.Text.Encoding]::ASCII.GetBytes($data) }
    Write-EventLog @params
    $msg = "Wrote event " + $params.EventId + " from " + $source + " to the event log " + $logName
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not write the event to the event log " + $%id%LogName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
