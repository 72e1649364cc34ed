# The free space on Drive (a drive letter such as C or C:, or on Linux a mount point or any path
# on the file system) in GB: DiskSpace as a number, FreeDiskSpace as text.
try {
    $name = $%id%Drive%id%
    if ($name -match '^[A-Za-z]:?\\?$') { $name = $name.Substring(0, 1) + ':\' }
    $drive = New-Object System.IO.DriveInfo($name)
    if (-not $drive.IsReady) { throw "The drive $name does not exist or is not ready." }
    $gb = [math]::Round($drive.AvailableFreeSpace / 1GB, 2)
    $%id%DiskSpace%id% = $gb
    $%id%FreeDiskSpace%id% = $gb.ToString('0.00', [System.Globalization.CultureInfo]::GetCultureInfo('en-US')) + ' GB'
    $msg = "Free space on " + $drive.Name + ": " + $%id%FreeDiskSpace%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not read the free space of " + $%id%Drive%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
