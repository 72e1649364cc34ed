# The mailboxes whose items take more than MbxSize MB, largest first, each with its size in MB and
# its storage limit status. Runs in the child PowerShell and hands back one table of outputs.
try {
    Import-Module Microsoft.Exchange.Management.PowerShell.E2010 -ErrorAction Stop
    $limit = [double]$%id%MbxSize%id% * 1MB
    $large = @(Get-Mailbox -ResultSize Unlimited -ErrorAction Stop | ForEach-Object { Get-MailboxStatistics -Identity $_.Identity -ErrorAction Stop } |
        Where-Object { $_.TotalItemSize.Value.ToBytes() -gt $limit } | Sort-Object { $_.TotalItemSize.Value.ToBytes() } -Descending | ForEach-Object {
            [PSCustomObject]@{ DisplayName = $_.DisplayName; Size = ('{0:0.##} MB' -f ($_.TotalItemSize.Value.ToBytes() / 1MB)); StorageLimitStatus = [string]$_.StorageLimitStatus }
        })
    $msg = "Found " + $large.Count + " mailboxes larger than " + $%id%MbxSize%id% + " MB"
    Log(2, $msg)
    @{ LargeMailboxes = $large; Result = 0; ResultString = $msg }
} catch {
    $msg = "Could not list the mailboxes larger than " + $%id%MbxSize%id% + " MB: " + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1; ResultString = $msg }
}
