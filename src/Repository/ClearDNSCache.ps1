# Clears this computer's DNS resolver cache: Clear-DnsClientCache on Windows. On Linux the C
# library keeps no cache; the one of systemd-resolved (resolvectl flush-caches) or of nscd
# (nscd -i hosts) is cleared when it is installed, and otherwise there is nothing to clear.
try {
    $global:LASTEXITCODE = 0
    if (Get-Command -Name Clear-DnsClientCache -ErrorAction SilentlyContinue) { Clear-DnsClientCache -ErrorAction Stop; $how = 'Clear-DnsClientCache' }
    elseif (Get-Command -Name resolvectl -ErrorAction SilentlyContinue) { $how = 'resolvectl flush-caches'; resolvectl flush-caches }
    elseif (Get-Command -Name nscd -ErrorAction SilentlyContinue) { $how = 'nscd -i hosts'; nscd -i hosts }
    else { $how = 'no resolver cache on this computer' }
    if ($LASTEXITCODE) { throw "$how failed with exit code $LASTEXITCODE" }
    $msg = "Cleared the DNS resolver cache ($how)"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not clear the DNS resolver cache: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
