# The properties of the virtual hard disk file VHDPath (Get-VHD); sizes in bytes. MinimumSize is
# left unset for a VHD disk, FragmentationPercentage for a fixed one (Hyper-V reports neither).
try {
    $path = $%id%VHDPath%id%
    $disk = Get-VHD -Path $path -ErrorAction Stop
    $%id%VhdFormat%id% = [string]$disk.VhdFormat
    $%id%VhdType%id% = [string]$disk.VhdType
    $%id%FileSize%id% = $disk.FileSize
    $%id%DiskSize%id% = $disk.Size
    $%id%MinimumSize%id% = $disk.MinimumSize
    $%id%LogicalSectorSize%id% = $disk.LogicalSectorSize
    $%id%PhysicalSectorSize%id% = $disk.PhysicalSectorSize
    $%id%BlockSize%id% = $disk.BlockSize
    $%id%ParentPath%id% = $disk.ParentPath
    $%id%FragmentationPercentage%id% = $disk.FragmentationPercentage
    $%id%Attached%id% = $disk.Attached
    $msg = "Read the virtual hard disk $path"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not read the virtual hard disk " + $%id%VHDPath%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
