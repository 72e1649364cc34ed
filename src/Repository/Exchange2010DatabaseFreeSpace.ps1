# The free space (available new mailbox space, in whole MB) of the mounted database Database, as
# the domain controller DomainController has it. Runs in the child PowerShell and hands back one
# table of outputs.
try {
    Import-Module Microsoft.Exchange.Management.PowerShell.E2010 -ErrorAction Stop
    $db = Get-MailboxDatabase -Identity $%id%Database%id% -Status -DomainController $%id%DomainController%id% -ErrorAction Stop
    if (-not $db.Mounted) { throw ("the database " + $db.Name + " is not mounted") }
    $free = [int]$db.AvailableNewMailboxSpace.ToMB()
    $msg = "The database " + $db.Name + " has " + $free + " MB free"
    Log(2, $msg)
    @{ FreeSpace = $free; Result = 0 }
} catch {
    $msg = "Could not read the free space of " + $%id%Database%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1 }
}
