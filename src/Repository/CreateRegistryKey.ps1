# Creates the key BaseKey\NewKey (an existing key is opened) and, when PropertyName is given,
# writes that value of the type PropType, through the engine's AMRegistry (in the 64-bit view on
# a 64-bit system). AMRegistry uses Microsoft.Win32.Registry: Windows only.
try {
    $base = $%id%BaseKey%id%
    $key = $%id%NewKey%id%
    if ([Environment]::Is64BitOperatingSystem) {
        [PolicyExecutor.AMRegistry]::Create64BitRegKey($base, $key, $%id%PropertyName%id%, $%id%Value%id%, $%id%PropType%id%)
    } else {
        [PolicyExecutor.AMRegistry]::Create32BitRegKey($base, $key, $%id%PropertyName%id%, $%id%Value%id%, $%id%PropType%id%)
    }
    $msg = "Created the registry key " + $base + "\" + $key
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $err = $_.Exception
    if ($err.InnerException) { $err = $err.InnerException }
    $msg = "Could not create the registry key " + $%id%NewKey%id% + ": " + $err.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
