# The logical disks of this computer: Win32_LogicalDisk (Get-CimInstance); sizes in bytes.
class DiskItem {
    [string]$DeviceID; $DriveType; [string]$ProviderName; $FreeSpace; $Size; [string]$VolumeName; [string]$Description; [string]$Status; [string]$FileSystem
    [string] ToString() { return $this.DeviceID + ' ' + $this.FileSystem + ' ' + $this.FreeSpace + '/' + $this.Size }
}
try {
    $disks = @(Get-CimInstance -ClassName Win32_LogicalDisk -ErrorAction Stop | ForEach-Object {
        [DiskItem]@{ DeviceID = $_.DeviceID; DriveType = $_.DriveType; ProviderName = $_.ProviderName; FreeSpace = $_.FreeSpace; Size = $_.Size
                     VolumeName = $_.VolumeName; Description = $_.Description; Status = $_.Status; FileSystem = $_.FileSystem }
    })
    $%id%LogicalDiskInfo%id% = $disks
    $msg = 'Logical disks: ' + (($disks | ForEach-Object { $_.DeviceID }) -join ', ')
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not read the logical disks: ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
