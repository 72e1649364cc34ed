# The drives (Win32_LogicalDisk, Get-CimInstance) of Computer: label, volume name, file system,
# last error code, size and free space in bytes. The results cache keys each drive by its Label
# and TotalSpace.
class DriveDetails {
    [string]$Label; [string]$VolumeName; [string]$Format; $LastErrorCode; $TotalSpace; $FreeSpace
    [string] ToString() { return $this.Label + ' ' + $this.Format + ' ' + $this.FreeSpace + '/' + $this.TotalSpace }
}
try {
    $computer = $%id%Computer%id%
    if ([string]::IsNullOrEmpty($computer)) { $computer = 'localhost' }
    $drives = @(Get-CimInstance -ClassName Win32_LogicalDisk -ComputerName $computer -ErrorAction Stop | ForEach-Object {
        [DriveDetails]@{ Label = $_.DeviceID; VolumeName = $_.VolumeName; Format = $_.FileSystem; LastErrorCode = $_.LastErrorCode
                         TotalSpace = $_.Size; FreeSpace = $_.FreeSpace }
    })
    $%id%Drives%id% = $drives
    $msg = 'Drives on ' + $computer + ': ' + (($drives | ForEach-Object { $_.Label }) -join ', ')
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not collect the drives of ' + $%id%Computer%id% + ': ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
