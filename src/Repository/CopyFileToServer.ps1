# Copies FileName to CopyName on a server's share (\\server\share\...). With UserName, the
# share is first opened with those credentials (a drive on the share's root, removed afterwards);
# a local CopyName needs none.
$drive = $null
try {
    $source = $%id%FileName%id%
    $target = $%id%CopyName%id%
    $user = $%id%UserName%id%
    if (-not [string]::IsNullOrEmpty($user) -and $target -match '^(\\\\|//)[^\\/]+[\\/][^\\/]+') {
        $password = New-Object System.Security.SecureString
        foreach ($c in ([string]$%id%Password%id%).ToCharArray()) { $password.AppendChar($c) }
        $credential = New-Object System.Management.Automation.PSCredential($user, $password)
        $drive = New-PSDrive -Name ('PEE' + [guid]::NewGuid().ToString('N').Substring(0, 8)) -PSProvider FileSystem -Root $Matches[0] -Credential $credential -ErrorAction Stop
    }
    if (-not (Test-Path -LiteralPath $source -PathType Leaf)) { throw "The file $source does not exist." }
    Copy-Item -LiteralPath $source -Destination $target -ErrorAction Stop
    $msg = "Copied $source to $target"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not copy " + $%id%FileName%id% + " to " + $%id%CopyName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
} finally {
    if ($drive) { Remove-PSDrive -Name $drive.Name -Force -ErrorAction SilentlyContinue }
}
