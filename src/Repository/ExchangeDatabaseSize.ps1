# The size of the mounted database Database (of the server Computer when it is given): as
# Exchange shows it ("1.5 GB (1,610,612,736 bytes)") and in whole MB. Runs in the child
# PowerShell and hands back one table of outputs.
try {
    Import-Module Microsoft.Exchange.Management.PowerShell.E2010 -ErrorAction Stop
    if ($%id%Computer%id%) {
        $db = Get-MailboxDatabase -Server $%id%Computer%id% -Status -ErrorAction Stop | Where-Object { $_.Name -eq $%id%Database%id% }
        if (-not $db) { throw ("the server " + $%id%Computer%id% + " has no database " + $%id%Database%id%) }
    } else {
        $db = Get-MailboxDatabase -Identity $%id%Database%id% -Status -ErrorAction Stop
    }
    if (-not $db.Mounted) { throw ("the database " + $db.Name + " is not mounted") }
    $msg = "The database " + $db.Name + " is " + $db.DatabaseSize
    Log(2, $msg)
    @{ Size = $db.DatabaseSize.ToString(); Size_MB = [int]$db.DatabaseSize.ToMB(); Result = 0 }
} catch {
    $msg = "Could not read the size of the database " + $%id%Database%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1 }
}
