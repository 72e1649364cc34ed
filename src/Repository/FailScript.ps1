# Fails the step on purpose and marks the policy's script as failed (ScriptStatus 1).
$msg = "Fail Script: the policy is marked as failed"
Log(3, $msg)
$%id%ScriptStatus%id% = 1
$%id%Result%id% = 1
