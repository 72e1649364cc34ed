# Lets this Hyper-V host move virtual machines to and from other hosts by live migration
# (Enable-VMMigration).
try {
    Enable-VMMigration -ErrorAction Stop
    $enabled = (Get-VMHost -ErrorAction Stop).VirtualMachineMigrationEnabled
    $msg = "Enabled live migration on this host, now enabled: $enabled"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not enable live migration: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
