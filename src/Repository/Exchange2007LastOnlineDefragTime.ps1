# When the online defragmentation of the database Database last completed: the newest event of
# ESE in the Application log (701, a full pass completed, or 703, a resumed pass completed) that
# names the database's file. Runs in the child PowerShell and hands back one table of outputs.
try {
    # Exchange 2007's snap-in, or where it is not there Exchange 2010's, as PipelineEngine tries them.
    Import-Module Microsoft.Exchange.Management.PowerShell.Admin -ErrorAction SilentlyContinue
    if (-not (Get-Module Microsoft.Exchange.Management.PowerShell.Admin)) { Import-Module Microsoft.Exchange.Management.PowerShell.E2010 -ErrorAction Stop }
    $file = [string](Get-MailboxDatabase -Identity $%id%Database%id% -ErrorAction Stop).EdbFilePath
    $done = @(Get-EventLog -LogName Application -Source ESE -ErrorAction Stop | Where-Object {
        ($_.EventID -eq 701 -or $_.EventID -eq 703) -and $_.Message.IndexOf($file, [StringComparison]::OrdinalIgnoreCase) -ge 0 })
    if ($done.Count -eq 0) { throw ("the Application log records no completed online defragmentation of " + $file) }
    $last = ($done | Sort-Object TimeGenerated -Descending | Select-Object -First 1).TimeGenerated
    $msg = "The online defragmentation of " + $%id%Database%id% + " last completed at " + $last
    Log(2, $msg)
    @{ LastDefragDateTime = $last; Result = 0; ResultString = $msg }
} catch {
    $msg = "Could not read the last online defragmentation of " + $%id%Database%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    @{ Result = 1; ResultString = $msg }
}
