# The file's access rules. On Windows they are its ACL's entries as Get-Acl gives them. Where
# there is no Get-Acl (Linux), the file's mode gives one entry for each of its owner, its group
# and Everyone (the others) that has a right, with the same properties: IdentityReference,
# FileSystemRights (Read, Write, Execute), AccessControlType (Allow), IsInherited,
# InheritanceFlags, PropagationFlags.
try {
    $path = $%id%ResourcePath%id%
    if (-not (Test-Path -LiteralPath $path -PathType Leaf)) { throw "The file $path does not exist." }
    if (Get-Command -Name Get-Acl -ErrorAction SilentlyContinue) {
        $rules = @((Get-Acl -LiteralPath $path -ErrorAction Stop).Access)
    } else {
        $item = Get-Item -LiteralPath $path -Force -ErrorAction Stop
        $mode = [int][System.IO.File]::GetUnixFileMode($path)
        $rules = @(foreach ($who in @(@($item.User, 6), @($item.Group, 3), @('Everyone', 0))) {
            $rights = @()
            if ($mode -band (4 -shl $who[1])) { $rights += 'Read' }
            if ($mode -band (2 -shl $who[1])) { $rights += 'Write' }
            if ($mode -band (1 -shl $who[1])) { $rights += 'Execute' }
            if ($rights.Count -gt 0) {
                [PSCustomObject]@{ IdentityReference = $who[0]; FileSystemRights = $rights -join ', '; AccessControlType = 'Allow'
                    IsInherited = $false; InheritanceFlags = 'None'; PropagationFlags = 'None' }
            }
        })
    }
    $%id%ResourceAclList%id% = $rules
    $msg = "$path has " + $rules.Count + " access rules"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not read the permissions of " + $%id%ResourcePath%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
