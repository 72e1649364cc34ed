# Writes Message to the policy's log file and returns the text written as LogMessage.
try {
    $msg = [string]$%id%Message%id%
    Log(2, $msg)
    $%id%LogMessage%id% = $msg
    $%id%Result%id% = 0
} catch {
    $msg = "Could not write to the policy log: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
