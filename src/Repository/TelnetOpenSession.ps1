# Opens a telnet session to HostNameOrIP on PortNumber (a TcpClient, kept with its received text
# in $global:TelnetSession for the later telnet steps) and logs in as SendUserNameOrPwdOrBothOrNone
# says: it waits for LoginPrompt (login: when empty) and sends UserName, waits for PasswordPrompt
# (Password:) and sends Password, then reads up to ServerPrompt (a prompt ending in > or # when
# empty). The login prompt coming again means the login was refused. The outputs are the client's
# remote end point, Connected, Available (bytes received and not yet read), buffer sizes and
# timeouts, and the text read. Send(line) sends a line, dropping what is left of an earlier
# answer; ReadUntil(pattern) reads up to the pattern (ReceiveTimeout at most), answering the
# server's telnet options: its offers to echo and to suppress go-ahead are taken, all else refused.
try {
    $client = $null
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    if ($global:TelnetSession) { $global:TelnetSession.Client.Dispose(); $global:TelnetSession = $null }
    $client = [System.Net.Sockets.TcpClient]::new($%id%HostNameOrIP%id%, [int][double]$%id%PortNumber%id%)
    $client.ReceiveTimeout = 10000
    $client.SendTimeout = 10000
    $session = [pscustomobject]@{ Client = $client; Stream = $client.GetStream(); Received = [System.Text.StringBuilder]::new(); Prompt = '[>#] ?$' }
    $session | Add-Member ScriptMethod Send {
        param([string]$line)
        $this.Received.Clear() | Out-Null
        $bytes = [System.Text.Encoding]::ASCII.GetBytes($line + "`r`n")
        $this.Stream.Write($bytes, 0, $bytes.Length)
    }
    $session | Add-Member ScriptMethod ReadUntil {
        param([string]$pattern)
        $deadline = (Get-Date).AddMilliseconds($this.Client.ReceiveTimeout)
        $buffer = [byte[]]::new(4096)
        while (-not ($found = [regex]::Match($this.Received.ToString(), $pattern)).Success) {
            if ((Get-Date) -gt $deadline) { throw [PolicyExecutor.TelnetException]::new('No answer matching ' + $pattern + ' came, only: ' + $this.Received) }
            if (-not $this.Stream.DataAvailable) { Start-Sleep -Milliseconds 50; continue }
            $count = $this.Stream.Read($buffer, 0, $buffer.Length)
            if ($count -eq 0) { throw [PolicyExecutor.TelnetException]::new('The server closed the connection after: ' + $this.Received) }
            for ($i = 0; $i -lt $count; $i++) {
                if ($buffer[$i] -ne 255) { if ($buffer[$i] -notin 0, 13) { $this.Received.Append([char]$buffer[$i]) | Out-Null }; continue }
                $verb = $buffer[++$i]
                if ($verb -eq 255) { $this.Received.Append([char]255) | Out-Null; continue }
                if ($verb -lt 251) { continue }
                $option = $buffer[++$i]
                if ($verb -eq 251) { $answer = $(if ($option -in 1, 3) { 253 } else { 254 }) } elseif ($verb -eq 253) { $answer = 252 } else { continue }
                $this.Stream.Write([byte[]](255, $answer, $option), 0, 3)
            }
        }
        $text = $this.Received.ToString(0, $found.Index + $found.Length)
        $this.Received.Remove(0, $found.Index + $found.Length) | Out-Null
        $text -replace '\e\[[0-9;?]*[A-Za-z]', ''
    }
    $global:TelnetSession = $session
    $send = [string]$%id%SendUserNameOrPwdOrBothOrNone%id%
    $login = $(if ($%id%LoginPrompt%id%) { [regex]::Escape($%id%LoginPrompt%id%) } else { 'login:' }) + ' ?$'
    $password = $(if ($%id%PasswordPrompt%id%) { [regex]::Escape($%id%PasswordPrompt%id%) } else { 'Password:' }) + ' ?$'
    $server = $(if ($%id%ServerPrompt%id%) { [regex]::Escape($%id%ServerPrompt%id%) + ' ?$' } else { $session.Prompt })
    $text = ''
    if ($send -like '*UserName*') { $text += $session.ReadUntil($login); $session.Send($%id%UserName%id%) }
    if ($send -like '*Password*') { $text += $session.ReadUntil($password); $session.Send($%id%Password%id%) }
    $answer = $session.ReadUntil($server + '|' + $login)
    $text += $answer
    if ($answer -match $login) {
        throw [PolicyExecutor.TelnetException]::new('The login was refused: ' + (@($answer -split "\n" | Where-Object { $_.Trim() })[-2]))
    }
    $name = ($text -split "\n")[-1] -replace '[>#] ?$', ''
    $session.Prompt = [regex]::Escape($name) + '[>#] ?$'
    $end = $client.Client.RemoteEndPoint
    $%id%TelnetConnectionClient%id% = [string]$(if ($end.Address.IsIPv4MappedToIPv6) { $end.Address.MapToIPv4() } else { $end.Address }) + ':' + $end.Port
    $%id%IsConnected%id% = $client.Connected
    $%id%IsConnectionAvailable%id% = $client.Available
    $%id%ReceiveBufferSize%id% = $client.ReceiveBufferSize
    $%id%SendBufferSize%id% = $client.SendBufferSize
    $%id%ReceiveTimeout%id% = $client.ReceiveTimeout
    $%id%SendTimeout%id% = $client.SendTimeout
    $%id%TelnetOutput%id% = $text
    $msg = 'Opened a telnet session to ' + $%id%HostNameOrIP%id% + ':' + $%id%PortNumber%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $err = $_.Exception
    while ($err.InnerException) { $err = $err.InnerException }
    if ($client) { $client.Dispose() }
    $global:TelnetSession = $null
    $msg = 'Could not open a telnet session to ' + $%id%HostNameOrIP%id% + ': ' + $err.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
