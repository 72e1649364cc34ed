# Removes the user profile whose folder is named ProfileName or, when RemoveAll is True, every
# profile of an account (a SID S-1-5-21-...; not those of the system's own accounts). Windows keeps
# the profiles as keys named by SID under HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList
# with the folder in ProfileImagePath: each profile's folder is deleted, then its key (reg).
try {
    $key = 'HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList'
    $out = @(reg query $key /s /v ProfileImagePath 2>&1 | ForEach-Object { [string]$_ })
    if ($LASTEXITCODE -ne 0) { throw ($out -join ' ').Trim() }
    $sid = ''
    $profiles = @(foreach ($line in $out) {
        if ($line -match '^HKEY_') { $sid = $line.Split('\')[-1] }
        elseif ($line -match '^\s+ProfileImagePath\s+REG_\w+\s+(.+)$') {
            $path = [Environment]::ExpandEnvironmentVariables($Matches[1].Trim())
            [PSCustomObject]@{ Name = ($path -split '[\\/]')[-1]; LocalPath = $path; Sid = $sid }
        }
    })
    if ($%id%RemoveAll%id% -eq 'True') {
        $targets = @($profiles | Where-Object { $_.Sid -like 'S-1-5-21-*' })
    } else {
        $targets = @($profiles | Where-Object { $_.Name -eq $%id%ProfileName%id% })
        if ($targets.Count -eq 0) { throw ("There is no user profile named " + $%id%ProfileName%id%) }
    }
    foreach ($item in $targets) {
        if (Test-Path -LiteralPath $item.LocalPath) { Remove-Item -LiteralPath $item.LocalPath -Recurse -Force -ErrorAction Stop }
        $out = @(reg delete ($key + '\' + $item.Sid) /f 2>&1 | ForEach-Object { [string]$_ })
        if ($LASTEXITCODE -ne 0) { throw ($out -join ' ').Trim() }
    }
    $msg = "Removed " + $targets.Count + " user profiles: " + (($targets | ForEach-Object { $_.Name }) -join ', ')
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not remove the user profiles: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
