# Raises the event Name on the agent's PrileFen server: its Details, Severity (Information, Warning
# or Error, also its EntryType), Source and Category, dated now (UTC), sent through the server
# transport (the data provider of the Transport setting). Event holds the event as sent.
try {
    $severity = [string][CloudSAAS.Shared.Model.PrileFenEventSeverity]$%id%Severity%id%
    $raised = [PSCustomObject]@{
        Name = $%id%Name%id%; Details = $%id%Details%id%; Severity = $severity; EntryType = $severity
        Source = $%id%Source%id%; Category = $%id%Category%id%; Date = (Get-Date).ToUniversalTime().ToString('yyyy-MM-dd HH:mm:ss')
    }
    $server = [PolicyExecutionEngine.DataProvider.DataProviderFactory]::GetDataProvider()
    if ($server.SendEvent($raised.Name, $raised.Details, $raised.Severity, $raised.Source, $raised.Category, $raised.Date) -ne 0) {
        throw "the server did not take it"
    }
    $%id%Event%id% = @($raised)
    $msg = "Sent the " + $severity + " event " + $raised.Name + " to the server"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $err = $_.Exception
    if ($err.InnerException) { $err = $err.InnerException }
    $msg = "Could not send the event " + $%id%Name%id% + ": " + $err.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
