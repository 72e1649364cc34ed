# Resizes the virtual hard disk VHDPath (Resize-VHD) to NewSize (bytes, or with KB, MB, GB, TB), or
# with ShrinkToMinimumSize to the smallest size its data allows (VHDX only).
try {
    $path = $%id%VHDPath%id%
    if ($%id%ShrinkToMinimumSize%id% -eq 'True') {
        Resize-VHD -Path $path -ToMinimumSize -ErrorAction Stop
    } else {
        $text = [string]$%id%NewSize%id%
        if ($text -notmatch '^\s*(\d+(\.\d+)?)\s*([KMGT]B)?\s*$') { throw "The new size '$text' is not a number of bytes" }
        $units = @{ KB = 1KB; MB = 1MB; GB = 1GB; TB = 1TB }
        Resize-VHD -Path $path -SizeBytes ([uint64]([double]$matches[1] * $(if ($matches[3]) { $units[$matches[3]] } else { 1 }))) -ErrorAction Stop
    }
    $msg = "Resized the virtual hard disk $path to " + (Get-VHD -Path $path -ErrorAction Stop).Size + " bytes"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not resize the virtual hard disk " + $%id%VHDPath%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
