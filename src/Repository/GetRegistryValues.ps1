# Every named value of BaseKey\Key, read through the engine's AMRegistry (in the 64-bit view on
# a 64-bit system); each item: Name and Value. AMRegistry uses Microsoft.Win32.Registry: Windows
# only.
class RegistryValueItem {
    [string]$Name; [object]$Value
    [string] ToString() { return $this.Name + '=' + $this.Value }
}
try {
    $base = $%id%BaseKey%id%
    $key = $%id%Key%id%
    $is64 = [Environment]::Is64BitOperatingSystem
    $exists = if ($is64) { [PolicyExecutor.AMRegistry]::Key64BitExists($base, $key) } else { [PolicyExecutor.AMRegistry]::Key32BitExists($base, $key) }
    if (-not $exists) { throw ("The key " + $base + "\" + $key + " does not exist") }
    $values = [PolicyExecutor.AMRegistry]::GetRegistryValues($base, $key, $is64)
    $%id%Values%id% = @($values.GetEnumerator() | ForEach-Object { [RegistryValueItem]@{ Name = $_.Key; Value = $_.Value } })
    $msg = "Read " + $values.Count + " values of " + $base + "\" + $key
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $err = $_.Exception
    if ($err.InnerException) { $err = $err.InnerException }
    $msg = "Could not read the values of the registry key " + $%id%Key%id% + ": " + $err.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
