# Removes the mailbox Email and its user account (Remove-Mailbox); the mailbox stays disconnected
# in its database until the retention time ends. Runs in the child PowerShell and hands back one
# table of outputs.
try {
    Import-Module Microsoft.Exchange.Management.PowerShell.E2010 -ErrorAction Stop
    $mailbox = Get-Mailbox -Identity $%id%Email%id% -ErrorAction Stop
    Remove-Mailbox -Identity $mailbox.Identity -Confirm:$false -ErrorAction Stop
    $msg = "Removed the mailbox " + $mailbox.PrimarySmtpAddress + " (" + $mailbox.Identity + ")"
    Log(2, $msg)
    @{ Result = 0; ResultString = $msg }
} catch {
    $msg = "Could not remove the mailbox " + $%id%Email%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1; ResultString = $msg }
}
