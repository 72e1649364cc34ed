# The programs started at logon, as the engine's ListStartupProgramsHelper lists them from the
# Run keys of the registry and the Startup folders; each item: User, Path (the command), Name
# and Location. The helper uses Microsoft.Win32.Registry: Windows only.
class StartupItem {
    [string]$User; [string]$Path; [string]$Name; [string]$Location
    [string] ToString() { return $this.Name + ' (' + $this.User + '): ' + $this.Path }
}
try {
    $entries = @([PolicyExecutor.ListStartupProgramsHelper]::GetEntries())
    $%id%Startup%id% = @($entries | ForEach-Object {
        [StartupItem]@{ User = $_.account; Path = $_.command; Name = $_.name; Location = $_.location }
    })
    $msg = "Found " + $entries.Count + " startup programs"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $err = $_.Exception
    if ($err.InnerException) { $err = $err.InnerException }
    $msg = "Could not list the startup programs: " + $err.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
