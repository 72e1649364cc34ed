# Creates the classic event log LogName on Computer (New-EventLog) and registers Source for it,
# with the message and category resource files when given.
try {
    $computer = $%id%Computer%id%
    if ([string]::IsNullOrEmpty($computer)) { $computer = '.' }
    $logName = $%id%LogName%id%
    $source = $%id%Source%id%
    $params = @{ ComputerName = $computer; LogName = $logName; Source = $source; ErrorAction = 'Stop' }
    $msgResFile = $%id%MsgResFile%id%
    $catResFile = $%id%CatResFile%id%
    if (-not [string]::IsNullOrEmpty($msgResFile)) { $params.MessageResourceFile = $msgResFile }
    if (-not [string]::IsNullOrEmpty($catResFile)) { $params.CategoryResourceFile = $catResFile }
    New-EventLog @params
    $msg = "Created the event log " + $logName + " with the source " + $source + " on " + $computer
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not create the event log " + $%id%LogName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
