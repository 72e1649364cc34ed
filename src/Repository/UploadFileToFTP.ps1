# Uploads LocalFile to the FTP server Host as RemotePath/RemoteFile through the engine's FTPHelper;
# a remote file of that name is replaced only with OverwriteExistingFile.
try {
    $local = $%id%LocalFile%id%
    if (-not (Test-Path -LiteralPath $local -PathType Leaf)) { throw ($local + ' does not exist') }
    $dir = $%id%RemotePath%id%.Trim('/')
    if ($%id%OverwriteExistingFile%id% -ne 'True' -and [PolicyExecutor.FTPHelper]::DoesFileExist($%id%Host%id%, $dir + '/', $%id%RemoteFile%id%, $%id%User%id%, $%id%Password%id%)) {
        throw ($%id%RemoteFile%id% + ' already exists in ' + $%id%RemotePath%id%)
    }
    [PolicyExecutor.FTPHelper]::UploadFile($%id%Host%id%, $dir, $%id%RemoteFile%id%, $local, $%id%User%id%, $%id%Password%id%)
    $msg = 'Uploaded ' + $local + ' to ' + $%id%RemotePath%id% + ' on ' + $%id%Host%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not upload ' + $%id%LocalFile%id% + ' to ' + $%id%Host%id% + ': ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
