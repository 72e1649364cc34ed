# Empties the value Property of BaseKey\Key and leaves it in place (a string becomes empty, a
# number 0), through the engine's AMRegistry (in the 64-bit view on a 64-bit system). AMRegistry
# uses Microsoft.Win32.Registry: Windows only.
try {
    $base = $%id%BaseKey%id%
    $key = $%id%Key%id%
    $property = $%id%Property%id%
    $done = [PolicyExecutor.AMRegistry]::ClearRegistryValue($base, $key, $property, [Environment]::Is64BitOperatingSystem)
    if (-not $done) { throw ("There is no value " + $property + " in " + $base + "\" + $key) }
    $msg = "Cleared " + $base + "\" + $key + "\" + $property
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $err = $_.Exception
    if ($err.InnerException) { $err = $err.InnerException }
    $msg = "Could not clear the registry value " + $%id%Property%id% + ": " + $err.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
