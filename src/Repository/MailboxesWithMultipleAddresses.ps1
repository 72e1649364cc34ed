# The mailboxes (of the database Database, or of all databases when it is empty) that have more
# than one SMTP address, with their addresses. Runs in the child PowerShell and hands back one
# table of outputs.
try {
    Import-Module Microsoft.Exchange.Management.PowerShell.E2010 -ErrorAction Stop
    $params = @{ ResultSize = 'Unlimited' }
    if ($%id%Database%id%) { $params.Database = $%id%Database%id% }
    $mailboxes = @(Get-Mailbox @params -ErrorAction Stop | Sort-Object Name | ForEach-Object {
        $smtp = @($_.EmailAddresses | ForEach-Object { [string]$_ } | Where-Object { $_ -like 'smtp:*' } | ForEach-Object { $_.Substring(5) })
        if ($smtp.Count -gt 1) { [PSCustomObject]@{ Name = $_.Name; PrimarySmtpAddress = [string]$_.PrimarySmtpAddress; EmailAddresses = ($smtp -join ', ') } }
    })
    $msg = "Found " + $mailboxes.Count + " mailboxes with more than one address"
    Log(2, $msg)
    @{ Mailboxes = $mailboxes; Result = 0 }
} catch {
    $msg = "Could not list the mailboxes with several addresses: " + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1 }
}
