# Stops this Hyper-V host from moving virtual machines to and from other hosts by live migration
# (Disable-VMMigration).
try {
    Disable-VMMigration -ErrorAction Stop
    $enabled = (Get-VMHost -ErrorAction Stop).VirtualMachineMigrationEnabled
    $msg = "Disabled live migration on this host, now enabled: $enabled"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not disable live migration: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
