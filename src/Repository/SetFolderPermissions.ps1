# Gives Domain\User each right (FullControl, Read, Write, Modify, ExecutePriv) set to Allow or
# Deny on the folder (None leaves it as it is). On Windows it adds the rules, inherited by the
# folder's files and folders, to the folder's ACL (Get-Acl/Set-Acl). Where there is no Get-Acl
# (Linux), it changes the folder's mode: User must be the folder's owner, its group or Everyone
# (the others) and Domain this computer (empty, '.', localhost or its name); Read, Write and
# ExecutePriv are the r, w and x bits, Modify and FullControl all three, and Deny wins over Allow.
try {
    $path = $%id%ResourcePath%id%
    $user = $%id%User%id%
    $domain = $%id%Domain%id%
    if (-not (Test-Path -LiteralPath $path -PathType Container)) { throw "The folder $path does not exist." }
    if ([string]::IsNullOrEmpty($user)) { throw "No user was given." }
    $requested = [ordered]@{ FullControl = $%id%FullControl%id%; Read = $%id%Read%id%; Write = $%id%Write%id%; Modify = $%id%Modify%id%; ExecuteFile = $%id%ExecutePriv%id% }
    foreach ($right in @($requested.Keys)) {
        $value = [string]$requested[$right]
        if ([string]::IsNullOrEmpty($value)) { $value = 'None' }
        if (@('Allow', 'Deny', 'None') -notcontains $value) { throw "The value $value for $right is none of Allow, Deny, None." }
        $requested[$right] = (Get-Culture).TextInfo.ToTitleCase($value.ToLowerInvariant())
    }
    $local = [string]::IsNullOrEmpty($domain) -or @('.', 'localhost', [Environment]::MachineName) -contains $domain
    if (Get-Command -Name Get-Acl -ErrorAction SilentlyContinue) {
        $identity = $user
        if (-not [string]::IsNullOrEmpty($domain)) {
            if ($local) { $domain = [Environment]::MachineName }
            $identity = $domain + '\' + $user
        }
        $acl = Get-Acl -LiteralPath $path -ErrorAction Stop
        foreach ($right in $requested.Keys) {
            if ($requested[$right] -eq 'None') { continue }
            $rule = New-Object System.Security.AccessControl.FileSystemAccessRule($identity, $right, 'ContainerInherit, ObjectInherit', 'None', $requested[$right])
            $acl.AddAccessRule($rule)
        }
        Set-Acl -LiteralPath $path -AclObject $acl -ErrorAction Stop
    } else {
        if (-not $local) { throw "$domain is not this computer: a folder here has no rights for domain accounts." }
        $item = Get-Item -LiteralPath $path -Force -ErrorAction Stop
        if ($user -eq $item.User) { $shift = 6 } elseif ($user -eq $item.Group) { $shift = 3 } elseif ($user -eq 'Everyone') { $shift = 0 }
        else { throw "$user is neither the owner " + $item.User + " nor the group " + $item.Group + " of the folder, nor Everyone." }
        $bits = @{ FullControl = 7; Read = 4; Write = 2; Modify = 7; ExecuteFile = 1 }
        $allow = 0
        $deny = 0
        foreach ($right in $requested.Keys) {
            if ($requested[$right] -eq 'Allow') { $allow = $allow -bor $bits[$right] }
            if ($requested[$right] -eq 'Deny') { $deny = $deny -bor $bits[$right] }
        }
        $mode = [int][System.IO.File]::GetUnixFileMode($path)
        $mode = ($mode -bor ($allow -shl $shift)) -band (-bnot ($deny -shl $shift))
        [System.IO.File]::SetUnixFileMode($path, [System.IO.UnixFileMode]$mode)
    }
    $msg = "Set the permissions of $user on $path"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not set the permissions of " + $%id%User%id% + " on " + $%id%ResourcePath%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
