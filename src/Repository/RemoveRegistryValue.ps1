# Deletes the value Property of BaseKey\Key through the engine's AMRegistry (in the 64-bit view
# on a 64-bit system). AMRegistry uses Microsoft.Win32.Registry: Windows only.
try {
    $base = $%id%BaseKey%id%
    $key = $%id%Key%id%
    $property = $%id%Property%id%
    $done = [PolicyExecutor.AMRegistry]::DeleteRegistryValue($base, $key, $property, [Environment]::Is64BitOperatingSystem)
    if (-not $done) { throw ("There is no value " + $property + " in " + $base + "\" + $key) }
    $msg = "Removed " + $base + "\" + $key + "\" + $property
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $err = $_.Exception
    if ($err.InnerException) { $err = $err.InnerException }
    $msg = "Could not remove the registry value " + $%id%Property%id% + ": " + $err.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
