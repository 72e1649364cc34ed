# The highest committed update sequence number (USN) of each domain controller of the domain
# NamingContext (DNS name or distinguished name) (Get-ADDomainController, Get-ADRootDSE).
try {
    $nc = ([string]$%id%NamingContext%id%).Trim()
    $domain = $nc
    if ($nc -match '=') { $domain = (($nc -split ',') | Where-Object { $_ -match '^\s*DC=' } | ForEach-Object { ($_ -split '=')[1].Trim() }) -join '.' }
    $%id%USNResults%id% = @(Get-ADDomainController -Filter * -Server $domain -ErrorAction Stop | ForEach-Object {
        [PSCustomObject]@{ Server = $_.HostName; HighestCommittedUSN = (Get-ADRootDSE -Server $_.HostName -ErrorAction Stop).highestCommittedUSN }
    })
    $msg = "Read the highest committed USN of " + $%id%USNResults%id%.Count + " domain controllers of $domain"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not read the highest committed USNs of " + $%id%NamingContext%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
