# Backs up every group policy object of the domain Domain, read from its domain controller Server,
# into the folder Path with the comment Comment (Backup-GPO -All), on the computer Computer
# (another computer over PowerShell remoting).
$backup = {
    param($path, $domain, $server, $comment)
    Backup-GPO -All -Path $path -Domain $domain -Server $server -Comment $comment -ErrorAction Stop
}
try {
    $computer = $%id%Computer%id%
    $arguments = @($%id%Path%id%, $%id%Domain%id%, $%id%Server%id%, [string]$%id%Comment%id%)
    if ([string]::IsNullOrEmpty($computer) -or @('.', 'localhost', '127.0.0.1', '::1', [Environment]::MachineName) -contains $computer) {
        $backups = @(& $backup @arguments)
    } else {
        $backups = @(Invoke-Command -ComputerName $computer -ScriptBlock $backup -ArgumentList $arguments -ErrorAction Stop)
    }
    $msg = "Backed up " + $backups.Count + " group policy objects of " + $%id%Domain%id% + " to " + $%id%Path%id% + ": " + (($backups | ForEach-Object { $_.DisplayName }) -join ', ')
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not back up the group policy objects of " + $%id%Domain%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
