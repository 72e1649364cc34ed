# Logs off every session of this computer through the engine's LogOffAllUsersHelper (the Terminal
# Services API of wtsapi32, with the WTSUtil session types). Windows only.
try {
    [PolicyExecutor.LogOffAllUsersHelper]::LogOffAllUsers()
    $msg = 'Logged off all users'
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $err = $_.Exception
    if ($err.InnerException) { $err = $err.InnerException }
    $msg = 'Could not log off the users: ' + $err.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
