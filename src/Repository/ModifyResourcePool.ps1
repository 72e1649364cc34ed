# Changes the resource pool ResourcePoolName of type ResourcePoolType: puts it under the pool
# NewParentName, or with RemoveParent under Primordial (the host's own resources)
# (Set-VMResourcePool), and renames it NewResourcePoolName (Rename-VMResourcePool); what is given.
try {
    $name = $%id%ResourcePoolName%id%
    $type = $%id%ResourcePoolType%id%
    $parent = $%id%NewParentName%id%
    if ($%id%RemoveParent%id% -eq 'True') { $parent = 'Primordial' }
    if (-not [string]::IsNullOrEmpty($parent)) { Set-VMResourcePool -Name $name -ResourcePoolType $type -ParentName $parent -ErrorAction Stop }
    $new = $%id%NewResourcePoolName%id%
    if (-not [string]::IsNullOrEmpty($new)) { Rename-VMResourcePool -Name $name -ResourcePoolType $type -NewName $new -ErrorAction Stop }
    $msg = "Changed the $type resource pool $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not change the resource pool " + $%id%ResourcePoolName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
