# Moves the virtual machine VMName of this Hyper-V host to the host DestinationHostName, its files
# into the folder DestinationStoragePath there (Move-VM); with RetainVhdOnSourceMachine True its
# virtual hard disks are also kept here. Both hosts must allow virtual machine migration.
try {
    $name = $%id%VMName%id%
    $destination = $%id%DestinationHostName%id%
    $retain = $%id%RetainVhdOnSourceMachine%id% -eq 'True'
    Move-VM -Name $name -DestinationHost $destination -DestinationStoragePath $%id%DestinationStoragePath%id% -RetainVhdCopiesOnSource:$retain -ErrorAction Stop
    $msg = "Moved the virtual machine $name to the host $destination"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not move the virtual machine " + $%id%VMName%id% + " to " + $%id%DestinationHostName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
