# The Amazon S3 buckets of the account whose keys are AccessKey and SecretKey (Get-S3Bucket of
# AWSPowerShell), each with its BucketName and CreationDate, in Buckets.
try {
    $buckets = @(Get-S3Bucket -AccessKey $%id%AccessKey%id% -SecretKey $%id%SecretKey%id% -ErrorAction Stop)
    $%id%Buckets%id% = $buckets
    $msg = "Found " + $buckets.Count + " buckets"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not list the buckets: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
