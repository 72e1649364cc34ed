# Flushes the DNS resolver cache of Computer (another computer over PowerShell remoting):
# Clear-DnsClientCache on Windows. On Linux the C library keeps no cache; the one of
# systemd-resolved (resolvectl flush-caches) or of nscd (nscd -i hosts) is cleared when it is
# installed, and otherwise there is nothing to flush.
$flush = {
    $global:LASTEXITCODE = 0
    if (Get-Command -Name Clear-DnsClientCache -ErrorAction SilentlyContinue) { Clear-DnsClientCache -ErrorAction Stop; $how = 'Clear-DnsClientCache' }
    elseif (Get-Command -Name resolvectl -ErrorAction SilentlyContinue) { $how = 'resolvectl flush-caches'; resolvectl flush-caches }
    elseif (Get-Command -Name nscd -ErrorAction SilentlyContinue) { $how = 'nscd -i hosts'; nscd -i hosts }
    else { $how = 'no resolver cache on this computer' }
    if ($LASTEXITCODE) { throw "$how failed with exit code $LASTEXITCODE" }
    $how
}
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $computer = [GVCommon.ActiveDirectoryUtil]::CleanDNSpaces($%id%Computer%id%)
    if ([string]::IsNullOrEmpty($computer) -or @('.', 'localhost', '127.0.0.1', '::1', [Environment]::MachineName) -contains $computer) {
        $how = & $flush
    } else {
        $how = Invoke-Command -ComputerName $computer -ScriptBlock $flush -ErrorAction Stop
    }
    $msg = "Flushed the DNS resolver cache of $computer ($how)"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not flush the DNS resolver cache of " + $%id%Computer%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
