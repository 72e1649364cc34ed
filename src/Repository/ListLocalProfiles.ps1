# Lists the user profiles of this computer as Windows keeps them: one key per profile, named by the
# account's SID, under HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList with the
# profile folder in ProfileImagePath (reg query). Each item: Name (the folder's name), LocalPath,
# Sid.
class ProfileItem {
    [string]$Name; [string]$LocalPath; [string]$Sid
    [string] ToString() { return $this.Name }
}
try {
    $out = @(reg query 'HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList' /s /v ProfileImagePath 2>&1 | ForEach-Object { [string]$_ })
    if ($LASTEXITCODE -ne 0) { throw ($out -join ' ').Trim() }
    $sid = ''
    $profiles = @(foreach ($line in $out) {
        if ($line -match '^HKEY_') { $sid = $line.Split('\')[-1] }
        elseif ($line -match '^\s+ProfileImagePath\s+REG_\w+\s+(.+)$') {
            $path = [Environment]::ExpandEnvironmentVariables($Matches[1].Trim())
            [ProfileItem]@{ Name = ($path -split '[\\/]')[-1]; LocalPath = $path; Sid = $sid }
        }
    })
    $%id%ProfileList%id% = $profiles
    $msg = "Found " + $profiles.Count + " user profiles"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the user profiles: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
