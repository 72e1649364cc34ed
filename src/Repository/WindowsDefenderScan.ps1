# Starts a Windows Defender scan of the type ScanType (Quick or Full, also as QuickScan or
# FullScan) with Start-MpScan of the Defender module.
try {
    $type = ([string]$%id%ScanType%id%).Trim()
    if ($type -notlike '*Scan') { $type += 'Scan' }
    Start-MpScan -ScanType $type -ErrorAction Stop
    $msg = 'Windows Defender ran a ' + $type
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not run the Windows Defender scan ' + $%id%ScanType%id% + ': ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
