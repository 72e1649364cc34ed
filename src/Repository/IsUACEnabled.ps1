# Whether User Account Control is on (EnableLUA under
# HKLM\SOFTWARE\Microsoft\Windows\CurrentVersion\Policies\System), as the engine's
# IsUACEnabledHelper reads it from the registry: "True" or "False". Windows only.
try {
    $enabled = [PolicyExecutor.IsUACEnabledHelper]::IsUACEnabled()
    $%id%IsUACEnabled%id% = [string]$enabled
    $msg = 'User Account Control enabled: ' + $enabled
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $err = $_.Exception
    if ($err.InnerException) { $err = $err.InnerException }
    $msg = 'Could not read the User Account Control setting: ' + $err.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
