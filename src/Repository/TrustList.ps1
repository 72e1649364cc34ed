# The trusts of the domain of the domain controller ComputerName (this computer's domain when
# empty or this computer) (Get-ADTrust): source, target, type and direction of each.
try {
    $computer = $%id%ComputerName%id%
    $server = @{}
    if ($computer -and @('.', 'localhost', '127.0.0.1', '::1', [Environment]::MachineName) -notcontains $computer) { $server.Server = $computer }
    $%id%ListTrusts%id% = @(Get-ADTrust -Filter * @server -ErrorAction Stop | ForEach-Object {
        [PSCustomObject]@{ Name = $_.Name; Source = $_.Source; Target = $_.Target; Type = [string]$_.TrustType; Direction = [string]$_.Direction }
    })
    $msg = "Found " + $%id%ListTrusts%id%.Count + " trusts"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the trusts: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
