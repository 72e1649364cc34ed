# Appends a line to the policy's log file; errors (level 3) are also shown by the host.
function write-log {
    param([int]$level, [string]$info)
    $line = '{0} [{1}] %id%POLICYNAME%id% %id%ACTIVITYTYPE%id%: {2}' -f (Get-Date -Format 'yyyy-MM-dd HH:mm:ss'), $level, $info
    Add-Content -LiteralPath '%id%LOGFILE%id%.log' -Value $line
    if ($level -ge 3) { Write-Warning $info }
}
