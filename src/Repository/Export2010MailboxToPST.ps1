# Exports the mailbox Mailbox to the PST file Path (New-MailboxExportRequest), with only the
# folders IncludeFldrs and without the folders ExcludeFldrs (comma-separated folder paths, e.g.
# "#Inbox#/*, Projects") and the messages matching the content filter Filter, when given; returns
# the request as Get-MailboxExportRequest shows it. Runs in the child PowerShell and hands back one
# table of outputs.
try {
    Import-Module Microsoft.Exchange.Management.PowerShell.E2010 -ErrorAction Stop
    $params = @{ Mailbox = $%id%Mailbox%id%; FilePath = $%id%Path%id% }
    if ($%id%IncludeFldrs%id%) { $params.IncludeFolders = @($%id%IncludeFldrs%id% -split ',' | ForEach-Object { $_.Trim() }) }
    if ($%id%ExcludeFldrs%id%) { $params.ExcludeFolders = @($%id%ExcludeFldrs%id% -split ',' | ForEach-Object { $_.Trim() }) }
    if ($%id%Filter%id%) { $params.ContentFilter = $%id%Filter%id% }
    $request = New-MailboxExportRequest @params -ErrorAction Stop
    $found = Get-MailboxExportRequest -Identity $request.Identity -ErrorAction Stop | Select-Object -First 1
    $export = [PSCustomObject]@{ Name = $found.Name; Mailbox = [string]$found.Mailbox; FilePath = [string]$found.FilePath; Status = [string]$found.Status }
    $msg = "Export request " + $request.Identity + " of " + $%id%Mailbox%id% + " to " + $%id%Path%id% + ": " + $export.Status
    Log(2, $msg)
    @{ ExportRequest = $export; Result = 0 }
} catch {
    $msg = "Could not export the mailbox " + $%id%Mailbox%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1 }
}
