# Sets what the event log LogName of Computer does when it is full (Limit-EventLog):
# MaximumEventLogAction OverwriteOlder (or empty) keeps entries RetainDays days, OverwriteAsNeeded
# and DoNotOverwrite take no retention days.
try {
    $computer = $%id%Computer%id%
    if ([string]::IsNullOrEmpty($computer)) { $computer = '.' }
    $logName = $%id%LogName%id%
    $action = [string]$%id%MaximumEventLogAction%id%
    $days = [int][double]$%id%RetainDays%id%
    if ([string]::IsNullOrEmpty($action) -or $action -eq 'OverwriteOlder') {
        Limit-EventLog -LogName $logName -ComputerName $computer -OverflowAction OverwriteOlder -RetentionDays $days -ErrorAction Stop
        $msg = "The event log " + $logName + " now keeps its entries " + $days + " days"
    } else {
        Limit-EventLog -LogName $logName -ComputerName $computer -OverflowAction $action -ErrorAction Stop
        $msg = "The event log " + $logName + " now does " + $action + " when it is full"
    }
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not set the retention of the event log " + $%id%LogName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
