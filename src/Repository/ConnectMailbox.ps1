# Connects the disconnected mailbox Identity (its display name or mailbox GUID) in the database
# Database to the user account User (when User is empty, to the account it had). Runs in the child
# PowerShell and hands back one table of outputs.
try {
    Import-Module Microsoft.Exchange.Management.PowerShell.E2010 -ErrorAction Stop
    $params = @{ Identity = $%id%Identity%id%; Database = $%id%Database%id% }
    if ($%id%User%id%) { $params.User = $%id%User%id% }
    Connect-Mailbox @params -ErrorAction Stop
    $msg = "Connected the mailbox " + $%id%Identity%id% + " in " + $%id%Database%id% + " to " + $%id%User%id%
    Log(2, $msg)
    @{ Result = 0 }
} catch {
    $msg = "Could not connect the mailbox " + $%id%Identity%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1 }
}
