# Whether mail to the mailbox Email is forwarded, to whom (the recipient, or the SMTP address) and
# whether it is also delivered to the mailbox. Runs in the child PowerShell and hands back one
# table of outputs.
try {
    Import-Module Microsoft.Exchange.Management.PowerShell.E2010 -ErrorAction Stop
    $mailbox = Get-Mailbox -Identity $%id%Email%id% -ErrorAction Stop
    $to = ''
    if ($mailbox.ForwardingAddress) { $to = [string](Get-Recipient -Identity ([string]$mailbox.ForwardingAddress) -ErrorAction Stop).Name }
    elseif ($mailbox.ForwardingSmtpAddress) { $to = ([string]$mailbox.ForwardingSmtpAddress) -replace '^smtp:', '' }
    $forwarded = [bool]$to
    $msg = "Mail to " + $mailbox.DisplayName + $(if ($forwarded) { " is forwarded to " + $to } else { " is not forwarded" })
    Log(2, $msg)
    @{ IsMailboxForwardedOffice365 = [string]$forwarded; ForwardToName = $to; DeliverandForward = [string]($forwarded -and $mailbox.DeliverToMailboxAndForward); Result = 0 }
} catch {
    $msg = "Could not read the forwarding of the mailbox " + $%id%Email%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1 }
}
