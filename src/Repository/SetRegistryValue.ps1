# Writes the value PropertyName of the existing key BaseKey\Key, of the type PropertyType
# (String, ExpandString, DWord, QWord, Binary, MultiString with commas between the strings), through
# the engine's AMRegistry (in the 64-bit view on a 64-bit system). AMRegistry uses
# Microsoft.Win32.Registry: Windows only.
try {
    $base = $%id%BaseKey%id%
    $key = $%id%Key%id%
    $name = $%id%PropertyName%id%
    if ([Environment]::Is64BitOperatingSystem) {
        $done = [PolicyExecutor.AMRegistry]::Set64BitRegValue($base, $key, $name, $%id%PropertyValue%id%, $%id%PropertyType%id%)
    } else {
        $done = [PolicyExecutor.AMRegistry]::Set32BitRegValue($base, $key, $name, $%id%PropertyValue%id%, $%id%PropertyType%id%)
    }
    if (-not $done) { throw ("The value could not be written; does the key " + $base + "\" + $key + " exist") }
    $msg = "Set " + $base + "\" + $key + "\" + $name
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $err = $_.Exception
    if ($err.InnerException) { $err = $err.InnerException }
    $msg = "Could not set the registry value " + $%id%PropertyName%id% + ": " + $err.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
