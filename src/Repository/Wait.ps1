# Pauses the policy for WaitTime seconds.
try {
    $seconds = [double]$%id%WaitTime%id%
    if ($seconds -lt 0) { throw "The wait time cannot be negative." }
    Start-Sleep -Milliseconds ([int][System.Math]::Round($seconds * 1000))
    $msg = "Waited $seconds seconds"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not wait " + $%id%WaitTime%id% + " seconds: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
