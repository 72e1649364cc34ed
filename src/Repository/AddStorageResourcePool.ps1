# Creates the storage resource pool ResourcePoolName of type ResourcePoolType (VHD, ISO or VFD) over
# the folders of PathList (separated by , or ;) with New-VMResourcePool -Paths, under the pool
# ParentName of that type (Primordial, the host's own storage, is the top).
try {
    $name = $%id%ResourcePoolName%id%
    $type = $%id%ResourcePoolType%id%
    $paths = @([string]$%id%PathList%id% -split '[,;]' | ForEach-Object { $_.Trim() } | Where-Object { $_ })
    $params = @{ Name = $name; ResourcePoolType = $type; Paths = $paths; ErrorAction = 'Stop' }
    $parent = $%id%ParentName%id%
    if (-not [string]::IsNullOrEmpty($parent)) { $params.ParentName = $parent }
    New-VMResourcePool @params | Out-Null
    $msg = "Created the $type resource pool $name over " + ($paths -join ', ')
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not create the resource pool " + $%id%ResourcePoolName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
