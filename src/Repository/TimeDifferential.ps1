# How far the clock of each domain controller of this computer's domain is from this computer's
# clock (Get-ADDomainController, Get-ADRootDSE): its time (UTC) and the difference in seconds.
try {
    $%id%TimeDifferences%id% = @(Get-ADDomainController -Filter * -ErrorAction Stop | ForEach-Object {
        $time = (Get-ADRootDSE -Server $_.HostName -ErrorAction Stop).currentTime.ToUniversalTime()
        [PSCustomObject]@{ Server = $_.HostName; Time = $time.ToString('u'); Offset = [int][math]::Round(($time - [datetime]::UtcNow).TotalSeconds) }
    })
    $msg = "Compared the clocks of " + $%id%TimeDifferences%id%.Count + " domain controllers"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not compare the clocks of the domain controllers: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
