# The path of the file (EDB) of the database Database, of the server Computer when it is given.
# Runs in the child PowerShell and hands back one table of outputs.
try {
    Import-Module Microsoft.Exchange.Management.PowerShell.E2010 -ErrorAction Stop
    if ($%id%Computer%id%) {
        $db = Get-MailboxDatabase -Server $%id%Computer%id% -ErrorAction Stop | Where-Object { $_.Name -eq $%id%Database%id% }
        if (-not $db) { throw ("the server " + $%id%Computer%id% + " has no database " + $%id%Database%id%) }
    } else {
        $db = Get-MailboxDatabase -Identity $%id%Database%id% -ErrorAction Stop
    }
    $path = [string]$db.EdbFilePath
    $msg = "The database " + $db.Name + " is " + $path
    Log(2, $msg)
    @{ Path = $path; Result = 0 }
} catch {
    $msg = "Could not read the path of the database " + $%id%Database%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1 }
}
