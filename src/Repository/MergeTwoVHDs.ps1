# Merges the differencing disk VHDPath1 into its parent (or farther ancestor) VHDPath2AndDestination
# (Merge-VHD): the data goes into that disk; VHDPath1 and the disks between are deleted.
try {
    $child = $%id%VHDPath1%id%
    $destination = $%id%VHDPath2AndDestination%id%
    Merge-VHD -Path $child -DestinationPath $destination -ErrorAction Stop
    $msg = "Merged the virtual hard disk $child into $destination"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not merge the virtual hard disk " + $%id%VHDPath1%id% + " into " + $%id%VHDPath2AndDestination%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
