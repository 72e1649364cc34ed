# The email addresses (the EmailAddresses attribute: "SMTP:" marks the primary one) of the mailbox
# Email. Runs in the child PowerShell and hands back one table of outputs.
try {
    Import-Module Microsoft.Exchange.Management.PowerShell.E2010 -ErrorAction Stop
    $mailbox = Get-Mailbox -Identity $%id%Email%id% -ErrorAction Stop
    $addresses = @($mailbox.EmailAddresses | ForEach-Object { [string]$_ })
    $msg = "The mailbox " + $mailbox.DisplayName + " has " + $addresses.Count + " addresses"
    Log(2, $msg)
    @{ EmailAddresses = $addresses; Result = 0 }
} catch {
    $msg = "Could not read the addresses of the mailbox " + $%id%Email%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1 }
}
