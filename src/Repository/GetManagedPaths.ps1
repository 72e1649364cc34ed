# The managed paths of the SharePoint web application at URL (Get-SPManagedPath of the SharePoint
# snap-in), each with its Name and Type, in ManagedPaths. Hands its outputs back in one Hashtable.
try {
    if (Get-Command Add-PSSnapin -ErrorAction Ignore) { Add-PSSnapin Microsoft.SharePoint.PowerShell -ErrorAction Ignore }
    $paths = @(Get-SPManagedPath -WebApplication $%id%URL%id% -ErrorAction Stop | ForEach-Object {
        [PSCustomObject]@{ Name = $_.Name; Type = [string]$_.Type } })
    $%id%ManagedPaths%id% = $paths
    $%id%ResultString%id% = "Found " + $paths.Count + " managed paths in " + $%id%URL%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not read the managed paths of " + $%id%URL%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
@{ ManagedPaths = $%id%ManagedPaths%id%; Result = $%id%Result%id%; ResultString = $%id%ResultString%id% }
