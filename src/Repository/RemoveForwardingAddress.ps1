# Stops forwarding the mail of the mailbox MailboxName (to a recipient or an SMTP address). Runs in
# the child PowerShell and hands back one table of outputs.
try {
    Import-Module Microsoft.Exchange.Management.PowerShell.E2010 -ErrorAction Stop
    Set-Mailbox -Identity $%id%MailboxName%id% -ForwardingAddress $null -ForwardingSmtpAddress $null -DeliverToMailboxAndForward $false -ErrorAction Stop
    $msg = "Mail to " + $%id%MailboxName%id% + " is no longer forwarded"
    Log(2, $msg)
    @{ Result = 0 }
} catch {
    $msg = "Could not remove the forwarding of " + $%id%MailboxName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1 }
}
