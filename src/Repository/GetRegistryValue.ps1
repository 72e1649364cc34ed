# Reads the value Property of BaseKey\Key through the engine's AMRegistry (in the 64-bit view on
# a 64-bit system) and returns it as text: a multi-string joined with commas, binary data as hex.
# AMRegistry uses Microsoft.Win32.Registry: Windows only.
try {
    $base = $%id%BaseKey%id%
    $key = $%id%Key%id%
    $property = $%id%Property%id%
    $value = [PolicyExecutor.AMRegistry]::GetRegistryValue($base, $key, $property, [Environment]::Is64BitOperatingSystem)
    if ($null -eq $value) { throw ("There is no value " + $property + " in " + $base + "\" + $key) }
    if ($value -is [byte[]]) { $text = [System.Convert]::ToHexString($value) }
    elseif ($value -is [string[]]) { $text = $value -join ',' }
    else { $text = [string]$value }
    $%id%Value%id% = $text
    $msg = "Read " + $base + "\" + $key + "\" + $property
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $err = $_.Exception
    if ($err.InnerException) { $err = $err.InnerException }
    $msg = "Could not read the registry value " + $%id%Property%id% + ": " + $err.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
