# The users with a session on Computer, as quser.exe (query user) lists them: user name, session
# name, session id, state (Active, Disc), idle time and logon time.
class LoggedOnUser {
    [string]$UserName; [string]$SessionName; [int]$Id; [string]$State; [string]$IdleTime; [string]$LogonTime
    [string] ToString() { return $this.UserName + ' (' + $this.State + ')' }
}
try {
    $computer = $%id%Computer%id%
    $options = @()
    if (-not ([string]::IsNullOrEmpty($computer) -or @('.', 'localhost', '127.0.0.1', [Environment]::MachineName) -contains $computer)) { $options += '/server:' + $computer }
    $out = @(quser.exe @options 2>&1 | ForEach-Object { [string]$_ })
    if ($LASTEXITCODE -ne 0 -and -not ($out -match '^No User exists')) { throw ($out -join ' ') }
    $users = @(foreach ($line in $out | Select-Object -Skip 1) {
        if ($line -match '^[ >](\S+)\s+(?:(\S+)\s+)?(\d+)\s+(\S+)\s+(\S+)\s+(.+)$') {
            [LoggedOnUser]@{ UserName = $Matches[1]; SessionName = $Matches[2]; Id = [int]$Matches[3]; State = $Matches[4]; IdleTime = $Matches[5]; LogonTime = $Matches[6].Trim() }
        }
    })
    $%id%Users%id% = $users
    $msg = 'Users logged on to ' + $computer + ': ' + ($users -join ', ')
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not list the users logged on to ' + $%id%Computer%id% + ': ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
