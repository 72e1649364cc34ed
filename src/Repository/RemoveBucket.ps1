# Deletes the Amazon S3 bucket BucketName, which must be empty, with the keys AccessKey and
# SecretKey (Remove-S3Bucket of AWSPowerShell).
try {
    Remove-S3Bucket -BucketName $%id%BucketName%id% -AccessKey $%id%AccessKey%id% -SecretKey $%id%SecretKey%id% -Force -ErrorAction Stop
    $msg = "Deleted the bucket " + $%id%BucketName%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not delete the bucket " + $%id%BucketName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
