# Deletes the key BaseKey\Key, which must have no subkeys, through the engine's AMRegistry (in
# the 64-bit view on a 64-bit system). AMRegistry uses Microsoft.Win32.Registry: Windows only.
try {
    $base = $%id%BaseKey%id%
    $key = $%id%Key%id%
    $outcome = [PolicyExecutor.AMRegistry]::DeleteRegistryKeyWithErrorString($base, $key, [Environment]::Is64BitOperatingSystem)
    if ($outcome -ne 'Success') { throw $outcome }
    $msg = "Deleted the registry key " + $base + "\" + $key
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $err = $_.Exception
    if ($err.InnerException) { $err = $err.InnerException }
    $msg = "Could not delete the registry key " + $%id%Key%id% + ": " + $err.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
