# Opens an SSH session to the device SSHServer on Port as UserName with Password (SSH.NET's
# SshClient, Renci.SshNet.dll beside the engine), opens a shell on it (a ShellStream on a vt100
# terminal) and reads up to the device's first prompt: HostNameArrow is True for the user mode
# prompt (name>). The session stays in $global:SSHSession for the later SSH steps, with the host
# key the server showed, Send(line): sends a line, dropping what is left of an earlier answer, and
# ReadUntil(pattern): the text up to the pattern, terminal escape sequences and carriage returns
# removed, waiting 10 seconds at most.
try {
    $client = $null
    Add-Type -Path (Join-Path ([System.IO.Path]::GetDirectoryName([PolicyExecutor.ScriptActivity].Assembly.Location)) 'Renci.SshNet.dll')
    if ($global:SSHSession) { $global:SSHSession.Client.Dispose(); $global:SSHSession = $null }
    $client = [Renci.SshNet.SshClient]::new($%id%SSHServer%id%, [int][double]$%id%Port%id%, $%id%UserName%id%, $%id%Password%id%)
    $hostKeyEvent = [guid]::NewGuid().ToString()
    Register-ObjectEvent -InputObject $client -EventName HostKeyReceived -SourceIdentifier $hostKeyEvent | Out-Null
    try {
        $client.Connect()
        $key = (Get-Event -SourceIdentifier $hostKeyEvent).SourceEventArgs
    } finally {
        Unregister-Event -SourceIdentifier $hostKeyEvent
        Remove-Event -SourceIdentifier $hostKeyEvent -ErrorAction SilentlyContinue
    }
    $session = [pscustomobject]@{
        Client = $client; Shell = $client.CreateShellStream('vt100', 80, 24, 800, 600, 4096)
        HostKey = $key.HostKeyName + ' ' + [Convert]::ToBase64String($key.HostKey)
        ExpectPattern = '[>#]$'; RemoveTerminalEmulationCharacters = $true
    }
    $session | Add-Member ScriptMethod Send { param([string]$line) $this.Shell.Read() | Out-Null; $this.Shell.WriteLine($line) }
    $session | Add-Member ScriptMethod ReadUntil {
        param([string]$pattern)
        $text = $this.Shell.Expect([regex]$pattern, [TimeSpan]::FromSeconds(10))
        if ($null -eq $text) { throw [PolicyExecutor.TerminalException]::new('The device gave no answer matching ' + $pattern + ', only: ' + $this.Shell.Read()) }
        if ($this.RemoveTerminalEmulationCharacters) { $text = $text -replace '\e\[[0-9;?]*[A-Za-z]|\r', '' }
        $text
    }
    $global:SSHSession = $session
    $text = $session.ReadUntil($session.ExpectPattern)
    $name = ($text -split "\n")[-1] -replace '[>#]$', ''
    $session.ExpectPattern = [regex]::Escape($name) + '[>#]$'
    $%id%Host%id% = $client.ConnectionInfo.Host
    $%id%HostNameArrow%id% = $text.EndsWith('>')
    $%id%ShellOpened%id% = $session.Shell.CanRead
    $%id%ShellConnected%id% = $client.IsConnected -and $session.Shell.CanWrite
    $%id%RemoveTerminalEmulationCharacters%id% = $session.RemoveTerminalEmulationCharacters
    $%id%Connected%id% = $client.IsConnected
    $%id%SSHOutput%id% = $text
    $msg = 'Opened an SSH session to ' + $%id%SSHServer%id% + ' as ' + $%id%UserName%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $err = $_.Exception
    while ($err.InnerException) { $err = $err.InnerException }
    if ($client) { $client.Dispose() }
    $global:SSHSession = $null
    $msg = 'Could not open an SSH session to ' + $%id%SSHServer%id% + ' as ' + $%id%UserName%id% + ': ' + $err.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
