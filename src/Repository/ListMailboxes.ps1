# Lists all mailboxes, or the mailboxes on the server Computer when it is given, by name. Runs in
# the child PowerShell; the table of outputs that Execute64bitBuildArgs appends after the script
# carries no Result, so the script hands back its own table instead (return skips the other).
try {
    Import-Module Microsoft.Exchange.Management.PowerShell.E2010 -ErrorAction Stop
    $params = @{ ResultSize = 'Unlimited' }
    if ($%id%Computer%id%) { $params.Server = $%id%Computer%id% }
    $mailboxes = @(Get-Mailbox @params -ErrorAction Stop | Sort-Object Name | ForEach-Object {
        [PSCustomObject]@{ Name = $_.Name; Alias = $_.Alias; PrimarySmtpAddress = [string]$_.PrimarySmtpAddress; Database = [string]$_.Database; ServerName = [string]$_.ServerName }
    })
    $msg = "Found " + $mailboxes.Count + " mailboxes"
    Log(2, $msg)
    return @{ Mailboxes = $mailboxes; Result = 0 }
} catch {
    $msg = "Could not list the mailboxes: " + $_.Exception.Message
    Log(3, $msg)
    return @{ Result = 1 }
}
