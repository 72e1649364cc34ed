# The SMTP addresses of all mailboxes, or of the mailboxes on the server Computer when it is
# given, sorted. Runs in the child PowerShell and hands back one table of outputs.
try {
    Import-Module Microsoft.Exchange.Management.PowerShell.E2010 -ErrorAction Stop
    $params = @{ ResultSize = 'Unlimited' }
    if ($%id%Computer%id%) { $params.Server = $%id%Computer%id% }
    $addresses = @(Get-Mailbox @params -ErrorAction Stop | ForEach-Object { $_.EmailAddresses } | ForEach-Object { [string]$_ } |
        Where-Object { $_ -like 'smtp:*' } | ForEach-Object { $_.Substring(5) } | Sort-Object)
    $msg = "Found " + $addresses.Count + " email addresses"
    Log(2, $msg)
    @{ EmailAddresses = $addresses; Result = 0 }
} catch {
    $msg = "Could not list the email addresses: " + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1 }
}
