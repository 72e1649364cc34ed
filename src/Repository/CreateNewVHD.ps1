# Creates the virtual hard disk file VHDPath (New-VHD; its format by the extension, .vhd or .vhdx)
# of type VHDType (Fixed, Dynamic or Differencing, the last on the parent disk ParentPath), of
# SizeBytes (bytes, or with KB, MB, GB, TB), with the block and sector sizes given, or as a copy of
# the host's disk number VHDSourceDisk.
try {
    $path = $%id%VHDPath%id%
    $type = $%id%VHDType%id%
    $params = @{ Path = $path; ErrorAction = 'Stop' }
    $params[$type] = $true
    if ($type -eq 'Differencing') { $params.ParentPath = $%id%ParentPath%id% }
    $units = @{ KB = 1KB; MB = 1MB; GB = 1GB; TB = 1TB }
    $sizes = [ordered]@{ SizeBytes = $%id%SizeBytes%id%; BlockSizeBytes = $%id%BlockSizeBytes%id%
        LogicalSectorSizeBytes = $%id%LogicalSectorSizeBytes%id%; PhysicalSectorSizeBytes = $%id%PhysicalSectorSizeBytes%id% }
    foreach ($key in $sizes.Keys) {
        $text = [string]$sizes[$key]
        if ($text -eq '') { continue }
        if ($text -notmatch '^\s*(\d+(\.\d+)?)\s*([KMGT]B)?\s*$') { throw "$key '$text' is not a number of bytes" }
        $params[$key] = [uint64]([double]$matches[1] * $(if ($matches[3]) { $units[$matches[3]] } else { 1 }))
    }
    $source = [string]$%id%VHDSourceDisk%id%
    if ($source -ne '') { $params.SourceDisk = [uint32]$source }
    $disk = New-VHD @params
    $msg = "Created the " + $disk.VhdType + " " + $disk.VhdFormat + " disk $path of " + $disk.Size + " bytes"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not create the virtual hard disk " + $%id%VHDPath%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
