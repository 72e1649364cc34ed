# Downloads RemoteFile from the FTP server Host to SaveAsFileName through the engine's FTPHelper;
# an existing local file is replaced only with OverwriteExistingFile.
$part = $null
try {
    $target = $%id%SaveAsFileName%id%
    if ((Test-Path -LiteralPath $target) -and $%id%OverwriteExistingFile%id% -ne 'True') {
        throw ($target + ' already exists')
    }
    # Downloaded beside the target first, so a failed download leaves an existing file as it was.
    $part = $target + '.' + [guid]::NewGuid().ToString('N') + '.part'
    $err = [PolicyExecutor.FTPHelper]::DownloadFile($%id%Host%id%, $%id%RemoteFile%id%, $part, $%id%User%id%, $%id%Password%id%)
    if ($err) { throw $err }
    Move-Item -LiteralPath $part -Destination $target -Force -ErrorAction Stop
    $msg = 'Downloaded ' + $%id%RemoteFile%id% + ' from ' + $%id%Host%id% + ' to ' + $target
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    if ($part -and (Test-Path -LiteralPath $part)) { Remove-Item -LiteralPath $part -Force }
    $msg = 'Could not download ' + $%id%RemoteFile%id% + ' from ' + $%id%Host%id% + ': ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
