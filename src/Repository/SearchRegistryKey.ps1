# The keys below BaseKey\Key (BaseKey HKLM when empty) whose names contain SearchText
# (reg query /f /s /k). Each item: Name (the key's own name), Key (its path below the hive, as
# the Key input of the other registry activities takes it) and Path (its full path).
class RegistryKeyItem {
    [string]$Name; [string]$Key; [string]$Path
    [string] ToString() { return $this.Path }
}
try {
    $base = $%id%BaseKey%id%
    if ([string]::IsNullOrEmpty($base)) { $base = 'HKLM' }
    $key = $%id%Key%id%
    $searchText = $%id%SearchText%id%
    $root = $base.TrimEnd('\') + '\' + $key
    $out = @(reg query $root /f $searchText /s /k 2>&1 | ForEach-Object { [string]$_ })
    if ($LASTEXITCODE -ne 0 -and -not ($out -match '^End of search: 0 match')) { throw (($out | Out-String).Trim()) }
    $%id%Keys%id% = @($out | Where-Object { $_ -match '^HKEY_' } | ForEach-Object {
        [RegistryKeyItem]@{ Name = $_.Split('\')[-1]; Key = $_.Split('\', 2)[1]; Path = $_ }
    })
    $msg = "Found " + @($out | Where-Object { $_ -match '^HKEY_' }).Count + " keys with " + $searchText + " below " + $root
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not search the registry key " + $%id%Key%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
