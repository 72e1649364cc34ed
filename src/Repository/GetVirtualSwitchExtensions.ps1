# The extensions of the virtual switch SwitchName (Get-VMSwitchExtension), and their number.
try {
    $name = $%id%SwitchName%id%
    $extensions = @(Get-VMSwitchExtension -VMSwitchName $name -ErrorAction Stop)
    $%id%SwitchExtensions%id% = $extensions
    $%id%SwitchExtensionsRowCount%id% = $extensions.Count
    $msg = "Found " + $extensions.Count + " extensions of the virtual switch $name"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the extensions of the virtual switch " + $%id%SwitchName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
