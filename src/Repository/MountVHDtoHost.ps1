# Mounts the virtual hard disk VHDPath on this host (Mount-VHD), read-only with ReadOnly, without
# drive letters with NoDriveLetter; logs the disk number it gets.
try {
    $path = $%id%VHDPath%id%
    $disk = Mount-VHD -Path $path -ReadOnly:($%id%ReadOnly%id% -eq 'True') -NoDriveLetter:($%id%NoDriveLetter%id% -eq 'True') -Passthru -ErrorAction Stop
    $msg = "Mounted the virtual hard disk $path as disk " + $disk.DiskNumber
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not mount the virtual hard disk " + $%id%VHDPath%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
