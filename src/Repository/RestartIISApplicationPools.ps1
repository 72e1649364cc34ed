# Restarts (recycles) every started IIS application pool: Get-IISAppPool (IISAdministration),
# Restart-WebAppPool (WebAdministration). Stopped pools stay stopped. Run in the child PowerShell
# (Vista or later) it hands Result and ResultString back in one Hashtable.
try {
    $pools = @(Get-IISAppPool | Where-Object { [string]$_.State -eq 'Started' })
    foreach ($pool in $pools) {
        Restart-WebAppPool -Name $pool.Name -ErrorAction Stop
        $msg = "Restarted the application pool " + $pool.Name
        Log(1, $msg)
    }
    $%id%ResultString%id% = "Restarted " + $pools.Count + " application pools: " + (($pools | ForEach-Object { $_.Name }) -join ', ')
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not restart the application pools: " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
if ($Host.Name -ne 'AgentHost') { @{ Result = $%id%Result%id%; ResultString = $%id%ResultString%id% } }
