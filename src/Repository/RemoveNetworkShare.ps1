# Stops sharing the network share named SharedFile (Remove-SmbShare of the SmbShare module).
try {
    $name = $%id%SharedFile%id%
    $share = Get-SmbShare -Name $name -ErrorAction Stop
    Remove-SmbShare -Name $share.Name -Force -ErrorAction Stop
    $msg = "Removed the network share $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not remove the network share " + $%id%SharedFile%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
