# Uploads the local file FilePath to the Amazon S3 bucket BucketName as the object FileKey under
# the folder RemotePath ("/" or empty: the bucket's top), with the canned ACL ACL when given
# (Write-S3Object of AWSPowerShell), with the keys AccessKey and SecretKey.
try {
    $prefix = ([string]$%id%RemotePath%id%).Replace('\', '/').Trim('/')
    $key = if ($prefix) { $prefix + '/' + $%id%FileKey%id% } else { $%id%FileKey%id% }
    $params = @{ BucketName = $%id%BucketName%id%; Key = $key; File = $%id%FilePath%id%; AccessKey = $%id%AccessKey%id%; SecretKey = $%id%SecretKey%id%; ErrorAction = 'Stop' }
    if (-not [string]::IsNullOrEmpty($%id%ACL%id%)) { $params.CannedACLName = $%id%ACL%id% }
    Write-S3Object @params
    $msg = "Uploaded " + $%id%FilePath%id% + " to " + $%id%BucketName%id% + "/" + $key
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not upload " + $%id%FilePath%id% + " to the bucket " + $%id%BucketName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
