# Turns on the out-of-office (automatic) replies of the mailbox Email, with the messages it has.
# Runs in the child PowerShell and hands back one table of outputs.
try {
    Import-Module Microsoft.Exchange.Management.PowerShell.E2010 -ErrorAction Stop
    Set-MailboxAutoReplyConfiguration -Identity $%id%Email%id% -AutoReplyState Enabled -ErrorAction Stop
    $msg = "Automatic replies of " + $%id%Email%id% + " are now enabled"
    Log(2, $msg)
    @{ Result = 0; ResultString = $msg }
} catch {
    $msg = "Could not enable the automatic replies of " + $%id%Email%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1; ResultString = $msg }
}
