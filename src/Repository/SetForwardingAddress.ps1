# Forwards the mail of the mailbox MailboxName to the SMTP address EmailAddress (inside or outside
# the organization). Runs in the child PowerShell and hands back one table of outputs.
try {
    Import-Module Microsoft.Exchange.Management.PowerShell.E2010 -ErrorAction Stop
    Set-Mailbox -Identity $%id%MailboxName%id% -ForwardingSmtpAddress $%id%EmailAddress%id% -ErrorAction Stop
    $msg = "Mail to " + $%id%MailboxName%id% + " is now forwarded to " + $%id%EmailAddress%id%
    Log(2, $msg)
    @{ Result = 0 }
} catch {
    $msg = "Could not forward the mail of " + $%id%MailboxName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1 }
}
