# Changes the virtual hard disk VHDPath (Set-VHD): links the differencing disk to the parent
# ParentPath (LeafPath: the leaf of the chain it is in; IgnoreIDMismatch: also a parent it was not
# made from), and/or sets its physical sector size PhysicalSectorSizeBytes (512 or 4096, VHDX only).
try {
    $path = $%id%VHDPath%id%
    $parent = $%id%ParentPath%id%
    $sector = [string]$%id%PhysicalSectorSizeBytes%id%
    if ([string]::IsNullOrEmpty($parent) -and $sector -eq '') { throw "Give the parent path or the physical sector size" }
    if (-not [string]::IsNullOrEmpty($parent)) {
        $params = @{ Path = $path; ParentPath = $parent; ErrorAction = 'Stop' }
        $leaf = $%id%LeafPath%id%
        if (-not [string]::IsNullOrEmpty($leaf)) { $params.LeafPath = $leaf }
        if ($%id%IgnoreIDMismatch%id% -eq 'True') { $params.IgnoreIdMismatch = $true }
        Set-VHD @params
    }
    if ($sector -ne '') { Set-VHD -Path $path -PhysicalSectorSizeBytes ([uint32]$sector) -ErrorAction Stop }
    $msg = "Changed the virtual hard disk $path"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not change the virtual hard disk " + $%id%VHDPath%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
