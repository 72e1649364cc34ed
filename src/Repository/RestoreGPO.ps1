# Restores group policy objects of the domain Domain, through its domain controller Server, from
# the backups in the folder Path (Restore-GPO), on the computer Computer (another computer over
# PowerShell remoting): with All True the latest backup of each of them, otherwise the latest
# backup in the folder.
$restore = {
    param($path, $domain, $server, $all)
    if ($all -eq 'True') {
        Restore-GPO -All -Path $path -Domain $domain -Server $server -ErrorAction Stop
    } else {
        $latest = Get-ChildItem -LiteralPath $path -Filter 'bkupInfo.xml' -Recurse -Depth 1 -ErrorAction Stop | ForEach-Object { [xml](Get-Content -LiteralPath $_.FullName -Raw) } |
            Sort-Object -Property { [datetime]$_.SelectSingleNode("//*[local-name()='BackupTime']").InnerText } | Select-Object -Last 1
        if (-not $latest) { throw "There is no backup in $path" }
        Restore-GPO -BackupId $latest.SelectSingleNode("//*[local-name()='ID']").InnerText -Path $path -Domain $domain -Server $server -ErrorAction Stop
    }
}
try {
    $computer = $%id%Computer%id%
    $arguments = @($%id%Path%id%, $%id%Domain%id%, $%id%Server%id%, $%id%All%id%)
    if ([string]::IsNullOrEmpty($computer) -or @('.', 'localhost', '127.0.0.1', '::1', [Environment]::MachineName) -contains $computer) {
        $gpos = @(& $restore @arguments)
    } else {
        $gpos = @(Invoke-Command -ComputerName $computer -ScriptBlock $restore -ArgumentList $arguments -ErrorAction Stop)
    }
    $msg = "Restored the group policy objects " + (($gpos | ForEach-Object { $_.DisplayName }) -join ', ') + " of " + $%id%Domain%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not restore the group policy objects of " + $%id%Domain%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
