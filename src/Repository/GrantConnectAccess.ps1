# Gives the user UserName connect access to the virtual machine VMName (Grant-VMConnectAccess).
try {
    $name = $%id%VMName%id%
    $user = $%id%UserName%id%
    Grant-VMConnectAccess -VMName $name -UserName $user -ErrorAction Stop
    $msg = "Gave $user connect access to the virtual machine $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not give " + $%id%UserName%id% + " connect access to the virtual machine " + $%id%VMName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
