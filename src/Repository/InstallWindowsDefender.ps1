# Installs the Windows Defender feature of this server (Install-WindowsFeature Windows-Defender of
# the ServerManager module).
try {
    $install = Install-WindowsFeature -Name 'Windows-Defender' -ErrorAction Stop
    if (-not $install.Success) { throw ('the installation ended with ' + $install.ExitCode) }
    $msg = 'Windows Defender is installed (' + $install.ExitCode + ', restart needed: ' + $install.RestartNeeded + ')'
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not install Windows Defender: ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
