# Lists the disconnected mailboxes of the database Database or, when it is empty, of the server
# ServerName, with their count. Runs in the child PowerShell and hands back one table of outputs.
try {
    Import-Module Microsoft.Exchange.Management.PowerShell.E2010 -ErrorAction Stop
    $params = @{}
    if ($%id%Database%id%) { $params.Database = $%id%Database%id% } elseif ($%id%ServerName%id%) { $params.Server = $%id%ServerName%id% }
    $list = @(Get-MailboxStatistics @params -ErrorAction Stop | Where-Object { $_.DisconnectDate } | Sort-Object DisplayName | ForEach-Object {
        [PSCustomObject]@{ DisplayName = $_.DisplayName; MailboxGuid = $_.MailboxGuid.ToString(); Database = [string]$_.Database
            DisconnectDate = $_.DisconnectDate.ToString('s'); DisconnectReason = [string]$_.DisconnectReason }
    })
    $msg = "Found " + $list.Count + " disconnected mailboxes"
    Log(2, $msg)
    @{ DisconnectedMailboxesList = $list; DisconnectedMailboxesListCount = $list.Count; Result = 0; ResultString = $msg }
} catch {
    $msg = "Could not list the disconnected mailboxes: " + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1; ResultString = $msg }
}
