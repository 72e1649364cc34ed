# Imports the keys and values of the .reg file RegistryFile into the registry (reg import).
try {
    $file = $%id%RegistryFile%id%
    $out = reg import $file 2>&1
    if ($LASTEXITCODE -ne 0) { throw (($out | Out-String).Trim()) }
    $msg = "Imported the registry file " + $file
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not import the registry file " + $%id%RegistryFile%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
