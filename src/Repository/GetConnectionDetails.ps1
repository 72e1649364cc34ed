# The details of the open SSH session: its shell stream (IO) and prompt pattern, whether the shell
# is open and connected, the connection's cipher, MAC, server and client versions, host, port, user
# name and the host key the server showed (algorithm and Base64 key, as in a .pub file).
try {
    $session = $global:SSHSession
    if (-not $session) { throw 'No SSH session is open.' }
    $info = $session.Client.ConnectionInfo
    $%id%IO%id% = $session.Shell
    $%id%ShellOpened%id% = $session.Shell.CanRead
    $%id%ShellConnected%id% = $session.Client.IsConnected -and $session.Shell.CanWrite
    $%id%RemoveTerminalEmulationCharacters%id% = $session.RemoveTerminalEmulationCharacters
    $%id%ExpectPattern%id% = $session.ExpectPattern
    $%id%Connected%id% = $session.Client.IsConnected
    $%id%Cipher%id% = $info.CurrentServerEncryption
    $%id%Mac%id% = $info.CurrentServerHmacAlgorithm
    $%id%ServerVersion%id% = $info.ServerVersion
    $%id%ClientVersion%id% = $info.ClientVersion
    $%id%Host%id% = $info.Host
    $%id%HostKey%id% = $session.HostKey
    $%id%Port%id% = $info.Port
    $%id%Username%id% = $info.Username
    $msg = 'SSH session to ' + $info.Host + ':' + $info.Port + ' as ' + $info.Username
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not read the SSH session details: ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
