# Compacts the dynamic or differencing virtual hard disk VHDPath (Optimize-VHD) in the mode
# OptimizeMode (Full, Quick, Retrim, Pretrimmed or Prezeroed; Full when empty). The disk must not
# be attached, or be mounted read-only.
try {
    $path = $%id%VHDPath%id%
    $mode = $%id%OptimizeMode%id%
    if ([string]::IsNullOrEmpty($mode)) { $mode = 'Full' }
    $before = (Get-VHD -Path $path -ErrorAction Stop).FileSize
    Optimize-VHD -Path $path -Mode $mode -ErrorAction Stop
    $after = (Get-VHD -Path $path -ErrorAction Stop).FileSize
    $msg = "Optimized the virtual hard disk $path ($mode): its file went from $before to $after bytes"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not optimize the virtual hard disk " + $%id%VHDPath%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
