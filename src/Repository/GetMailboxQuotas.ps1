# The size and the quotas of the mailbox Email, in GB ("Unlimited" where there is no limit; the
# database's storage quotas when the mailbox uses them). Runs in the child PowerShell and hands
# back one table of outputs.

# A size in GB (up to 6 decimals), or Unlimited.
function ConvertTo-GB($Size) {
    if ($Size.IsUnlimited) { return 'Unlimited' }
    if ($Size.Value) { $Size = $Size.Value }
    '{0:0.######}' -f ($Size.ToBytes() / 1GB)
}

try {
    Import-Module Microsoft.Exchange.Management.PowerShell.E2010 -ErrorAction Stop
    $mailbox = Get-Mailbox -Identity $%id%Email%id% -ErrorAction Stop
    $stats = Get-MailboxStatistics -Identity $mailbox.Identity -ErrorAction Stop
    $quotas = if ($mailbox.UseDatabaseQuotaDefaults) { Get-MailboxDatabase -Identity ([string]$mailbox.Database) -ErrorAction Stop } else { $mailbox }
    $msg = "Quotas of " + $mailbox.DisplayName + ": warning at " + $quotas.IssueWarningQuota + ", no sending at " + $quotas.ProhibitSendQuota
    Log(2, $msg)
    @{ MailboxDisplayName = $mailbox.DisplayName; MaxReceiveSize = ConvertTo-GB $mailbox.MaxReceiveSize; MaxSendSize = ConvertTo-GB $mailbox.MaxSendSize
        MailboxSize = ConvertTo-GB $stats.TotalItemSize; ProhibitSendQuota = ConvertTo-GB $quotas.ProhibitSendQuota
        ProhibitSendReceiveQuota = ConvertTo-GB $quotas.ProhibitSendReceiveQuota; IssueWarningQuota = ConvertTo-GB $quotas.IssueWarningQuota
        RulesQuota = ConvertTo-GB $mailbox.RulesQuota; Result = 0 }
} catch {
    $msg = "Could not read the quotas of the mailbox " + $%id%Email%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1 }
}
