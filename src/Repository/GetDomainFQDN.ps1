# The fully qualified domain name of the computer ComputerName (this computer when empty), as DNS
# resolves it.
try {
    $name = $%id%ComputerName%id%
    if ([string]::IsNullOrEmpty($name)) { $name = [System.Net.Dns]::GetHostName() }
    $%id%DomainFQDN%id% = [System.Net.Dns]::GetHostEntry($name).HostName
    $msg = "The fully qualified domain name of $name is " + $%id%DomainFQDN%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not resolve " + $%id%ComputerName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
