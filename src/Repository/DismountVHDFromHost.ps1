# Dismounts the virtual hard disk VHDPath from this host (Dismount-VHD).
try {
    $path = $%id%VHDPath%id%
    Dismount-VHD -Path $path -ErrorAction Stop
    $msg = "Dismounted the virtual hard disk $path"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not dismount the virtual hard disk " + $%id%VHDPath%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
