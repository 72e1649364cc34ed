# The size and the quotas of the mailbox Email, in GB ("Unlimited" where there is no limit; the
# database's storage quotas when the mailbox uses them). MaxReceiveSize and MaxSendSize are numbers:
# -1 where there is no limit. Runs in the child PowerShell and hands back one table of outputs.

# A size in GB (up to 6 decimals), or Unlimited; with Number a number, -1 for Unlimited.
function ConvertTo-GB($Size, [switch]$Number) {
    if ($Size.IsUnlimited) { if ($Number) { return -1 } return 'Unlimited' }
    if ($Size.Value) { $Size = $Size.Value }
    if ($Number) { return [Math]::Round($Size.ToBytes() / 1GB, 6) }
    '{0:0.######}' -f ($Size.ToBytes() / 1GB)
}

try {
    Import-Module Microsoft.Exchange.Management.PowerShell.E2010 -ErrorAction Stop
    $mailbox = Get-Mailbox -Identity $%id%Email%id% -ErrorAction Stop
    $stats = Get-MailboxStatistics -Identity $mailbox.Identity -ErrorAction Stop
    $quotas = if ($mailbox.UseDatabaseQuotaDefaults) { Get-MailboxDatabase -Identity ([string]$mailbox.Database) -ErrorAction Stop } else { $mailbox }
    $msg = "Quotas of " + $mailbox.DisplayName + ": warning at " + $quotas.IssueWarningQuota + ", no sending at " + $quotas.ProhibitSendQuota
    Log(2, $msg)
    @{ MailboxDisplayName = $mailbox.DisplayName; MaxReceiveSize = ConvertTo-GB $mailbox.MaxReceiveSize -Number; MaxSendSize = ConvertTo-GB $mailbox.MaxSendSize -Number
        MailboxSize = ConvertTo-GB $stats.TotalItemSize; ProhibitSendQuota = ConvertTo-GB $quotas.ProhibitSendQuota
        ProhibitSendReceiveQuota = ConvertTo-GB $quotas.ProhibitSendReceiveQuota; IssueWarningQuota = ConvertTo-GB $quotas.IssueWarningQuota
        RulesQuota = ConvertTo-GB $mailbox.RulesQuota; Result = 0 }
} catch {
    $msg = "Could not read the quotas of the mailbox " + $%id%Email%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1 }
}
