# Creates the Amazon S3 bucket BucketName in Region (the service's default region when empty),
# with the keys AccessKey and SecretKey (New-S3Bucket of AWSPowerShell).
try {
    $params = @{ BucketName = $%id%BucketName%id%; AccessKey = $%id%AccessKey%id%; SecretKey = $%id%SecretKey%id%; ErrorAction = 'Stop' }
    if (-not [string]::IsNullOrEmpty($%id%Region%id%)) { $params.Region = $%id%Region%id% }
    New-S3Bucket @params | Out-Null
    $msg = "Created the bucket " + $%id%BucketName%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not create the bucket " + $%id%BucketName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
