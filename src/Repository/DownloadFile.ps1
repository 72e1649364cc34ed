# Downloads the object FileKey of the Amazon S3 bucket BucketName to the local file LocalPath
# (Read-S3Object of AWSPowerShell), with the keys AccessKey and SecretKey; Path is the file written.
try {
    $file = Read-S3Object -BucketName $%id%BucketName%id% -Key $%id%FileKey%id% -File $%id%LocalPath%id% -AccessKey $%id%AccessKey%id% -SecretKey $%id%SecretKey%id% -ErrorAction Stop
    $%id%Path%id% = $file.FullName
    $msg = "Downloaded " + $%id%BucketName%id% + "/" + $%id%FileKey%id% + " to " + $file.FullName
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not download " + $%id%FileKey%id% + " from the bucket " + $%id%BucketName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
