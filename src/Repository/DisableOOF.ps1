# Turns off the out-of-office (automatic) replies of the mailbox Email.
# Runs in the child PowerShell and hands back one table of outputs.
try {
    Import-Module Microsoft.Exchange.Management.PowerShell.E2010 -ErrorAction Stop
    Set-MailboxAutoReplyConfiguration -Identity $%id%Email%id% -AutoReplyState Disabled -ErrorAction Stop
    $msg = "Automatic replies of " + $%id%Email%id% + " are now disabled"
    Log(2, $msg)
    @{ Result = 0; ResultString = $msg }
} catch {
    $msg = "Could not disable the automatic replies of " + $%id%Email%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1; ResultString = $msg }
}
