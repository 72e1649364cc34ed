# The size of the items of the mailbox Email, in GB (up to 6 decimals). Runs in the child PowerShell and hands back
# one table of outputs.
try {
    Import-Module Microsoft.Exchange.Management.PowerShell.E2010 -ErrorAction Stop
    $mailbox = Get-Mailbox -Identity $%id%Email%id% -ErrorAction Stop
    $stats = Get-MailboxStatistics -Identity $mailbox.Identity -ErrorAction Stop
    $size = '{0:0.######}' -f ($stats.TotalItemSize.Value.ToBytes() / 1GB)
    $msg = "The mailbox " + $mailbox.DisplayName + " holds " + $stats.TotalItemSize
    Log(2, $msg)
    @{ MailboxSize = $size; Result = 0 }
} catch {
    $msg = "Could not read the size of the mailbox " + $%id%Email%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1 }
}
