# Whether the Exchange Online mailbox EmailOfMailbox forwards its mail (Get-Mailbox of module
# ExchangeOnlineManagement): IsMailboxForwarded True or False, the addresses it forwards to and
# whether it also keeps a copy (DeliverToMailboxAndForward).
try {
    Import-Module ExchangeOnlineManagement -ErrorAction Stop
    $password = ConvertTo-SecureString $%id%SOffice365AdminPassword%id% -AsPlainText -Force
    Connect-ExchangeOnline -Credential (New-Object System.Management.Automation.PSCredential($%id%SOffice365AdminUsername%id%, $password)) -ShowBanner:$false -ErrorAction Stop
    $mailbox = Get-Mailbox -Identity $%id%EmailOfMailbox%id% -ErrorAction Stop
    $addresses = @(@($mailbox.ForwardingSmtpAddress, $mailbox.ForwardingAddress) | Where-Object { $_ } | ForEach-Object { ([string]$_) -replace '^smtp:' })
    $%id%IsMailboxForwarded%id% = [string]($addresses.Count -gt 0)
    $%id%ForwardedAddresses%id% = $addresses -join ', '
    $%id%DeliverToMailboxAndForward%id% = [string]$mailbox.DeliverToMailboxAndForward
    $%id%ResultString%id% = "The mailbox " + $%id%EmailOfMailbox%id% + " forwards its mail: " + $%id%IsMailboxForwarded%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not read the forwarding of " + $%id%EmailOfMailbox%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
} finally {
    Disconnect-ExchangeOnline -Confirm:$false -ErrorAction SilentlyContinue
}
@{ IsMailboxForwarded = $%id%IsMailboxForwarded%id%; ForwardedAddresses = $%id%ForwardedAddresses%id%; DeliverToMailboxAndForward = $%id%DeliverToMailboxAndForward%id%
    ResultString = $%id%ResultString%id%; Result = $%id%Result%id% }
