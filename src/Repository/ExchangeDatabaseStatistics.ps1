# The number of (connected) mailboxes in the database Database and the size of their items
# together, in MB. Runs in the child PowerShell and hands back one table of outputs.
try {
    Import-Module Microsoft.Exchange.Management.PowerShell.E2010 -ErrorAction Stop
    $stats = @(Get-MailboxStatistics -Database $%id%Database%id% -ErrorAction Stop | Where-Object { -not $_.DisconnectDate })
    $bytes = ($stats | ForEach-Object { [double]$_.TotalItemSize.Value.ToBytes() } | Measure-Object -Sum).Sum
    $size = '{0:0.##} MB' -f ($bytes / 1MB)
    $msg = "The database " + $%id%Database%id% + " holds " + $stats.Count + " mailboxes of " + $size
    Log(2, $msg)
    @{ MailboxCount = [string]$stats.Count; StoreSize = $size; Result = 0 }
} catch {
    $msg = "Could not read the statistics of the database " + $%id%Database%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1 }
}
