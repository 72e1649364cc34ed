# Removes the network Subnet from the networks this Hyper-V host takes for live migration
# (Remove-VMMigrationNetwork).
try {
    $subnet = $%id%Subnet%id%
    Remove-VMMigrationNetwork -Subnet $subnet -Confirm:$false -ErrorAction Stop
    $msg = "Removed the migration network $subnet"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not remove the migration network " + $%id%Subnet%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
