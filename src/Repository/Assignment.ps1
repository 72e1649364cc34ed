# Returns Value as ValueOut; the activity then stores it in the policy variable VariableName.
try {
    $%id%ValueOut%id% = $%id%Value%id%
    $msg = "Assigned " + [string]$%id%Value%id% + " to " + $%id%VariableName%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not assign " + $%id%VariableName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
