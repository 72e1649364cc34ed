# Takes away the connect access of the user UserName to the virtual machine VMName (Revoke-VMConnectAccess).
try {
    $name = $%id%VMName%id%
    $user = $%id%UserName%id%
    Revoke-VMConnectAccess -VMName $name -UserName $user -ErrorAction Stop
    $msg = "Took away the connect access of $user to the virtual machine $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not take away the connect access of " + $%id%UserName%id% + " to the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
