# Writes the virtual hard disk VHDPath as the new disk file NewVHDPath (Convert-VHD) of type VHDType
# (Fixed, Dynamic or Differencing on ParentVHDPath), with BlockSize bytes when given. The format
# follows the new file's extension; with ConverttoVHDX it is VHDX (extension .vhdx). With
# DeleteSource the source file is deleted.
try {
    $path = $%id%VHDPath%id%
    $new = $%id%NewVHDPath%id%
    if ($%id%ConverttoVHDX%id% -eq 'True' -and [System.IO.Path]::GetExtension($new) -ne '.vhdx') { $new = [System.IO.Path]::ChangeExtension($new, '.vhdx') }
    $params = @{ Path = $path; DestinationPath = $new; VHDType = $%id%VHDType%id%; ErrorAction = 'Stop' }
    $parent = $%id%ParentVHDPath%id%
    if (-not [string]::IsNullOrEmpty($parent)) { $params.ParentPath = $parent }
    $block = [string]$%id%BlockSize%id%
    if ($block -ne '') { $params.BlockSizeBytes = [uint32]$block }
    if ($%id%DeleteSource%id% -eq 'True') { $params.DeleteSource = $true }
    $disk = Convert-VHD @params
    $msg = "Converted the virtual hard disk $path to the " + $disk.VhdType + " " + $disk.VhdFormat + " disk $new"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not convert the virtual hard disk " + $%id%VHDPath%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
