# Updates the Windows Defender signatures (Update-MpSignature of the Defender module).
try {
    Update-MpSignature -ErrorAction Stop
    $msg = 'Updated the Windows Defender signatures'
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not update the Windows Defender signatures: ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
