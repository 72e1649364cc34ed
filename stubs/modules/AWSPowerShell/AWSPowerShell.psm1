# Stand-in for the Amazon S3 cmdlets of AWSPowerShell. The storage is files under <state>/s3, where
# <state> is $env:PEE_STANDIN_STATE (default: pee-standin in the system temp folder):
#   credentials.json        { "<access key>": "<secret key>" }: the keys the service knows
#   buckets/<bucket>.json   { "BucketName": "...", "Region": "eu-west-1", "CreationDate": "...",
#                             "Owner": "<access key that created it>", "Acl": { "<key>": "public-read" } }
#   objects/<bucket>/<key>  each object's bytes, in a folder per bucket (a "/" in a key is a folder)
# Every call is signed with an access key and its secret key; a bucket belongs to the key that
# created it and only that key sees and uses it.

function Get-S3Folder([string]$Name) {
    $root = $env:PEE_STANDIN_STATE
    if ([string]::IsNullOrEmpty($root)) { $root = Join-Path ([System.IO.Path]::GetTempPath()) 'pee-standin' }
    $folder = Join-Path (Join-Path $root 's3') $Name
    if (-not (Test-Path -LiteralPath $folder)) { New-Item -ItemType Directory -Path $folder -Force | Out-Null }
    $folder
}

function Assert-S3Credentials([string]$AccessKey, [string]$SecretKey) {
    $file = Join-Path (Split-Path (Get-S3Folder 'buckets')) 'credentials.json'
    $known = if (Test-Path -LiteralPath $file) { Get-Content -LiteralPath $file -Raw | ConvertFrom-Json } else { $null }
    if (-not $AccessKey -or -not $known -or -not ($known.PSObject.Properties.Name -ccontains $AccessKey)) {
        throw 'The AWS Access Key Id you provided does not exist in our records.'
    }
    if ($known.$AccessKey -cne $SecretKey) {
        throw 'The request signature we calculated does not match the signature you provided. Check your key and signing method.'
    }
}

function Get-BucketFile([string]$BucketName) {
    Join-Path (Get-S3Folder 'buckets') ($BucketName + '.json')
}

# The bucket's record, once the caller's keys are checked and the bucket is theirs.
function Get-OwnBucket([string]$BucketName, [string]$AccessKey, [string]$SecretKey) {
    Assert-S3Credentials $AccessKey $SecretKey
    $file = Get-BucketFile $BucketName
    if (-not (Test-Path -LiteralPath $file)) { throw 'The specified bucket does not exist' }
    $bucket = Get-Content -LiteralPath $file -Raw | ConvertFrom-Json
    if ($bucket.Owner -cne $AccessKey) { throw 'Access Denied' }
    $bucket
}

function Get-S3Bucket {
    [CmdletBinding()]
    param([Parameter(Position = 0)][string]$BucketName, [string]$AccessKey, [string]$SecretKey, [string]$Region)
    Assert-S3Credentials $AccessKey $SecretKey
    foreach ($file in Get-ChildItem -LiteralPath (Get-S3Folder 'buckets') -Filter '*.json' -File) {
        $bucket = Get-Content -LiteralPath $file.FullName -Raw | ConvertFrom-Json
        if ($bucket.Owner -ceq $AccessKey -and (-not $BucketName -or $bucket.BucketName -eq $BucketName)) {
            [PSCustomObject]@{ BucketName = $bucket.BucketName; CreationDate = [datetime]$bucket.CreationDate }
        }
    }
}

function New-S3Bucket {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$BucketName, [string]$Region, [string]$AccessKey, [string]$SecretKey)
    Assert-S3Credentials $AccessKey $SecretKey
    if ($BucketName -cnotmatch '^[a-z0-9][a-z0-9.-]{1,61}[a-z0-9]$') { throw 'The specified bucket is not valid.' }
    $file = Get-BucketFile $BucketName
    if (Test-Path -LiteralPath $file) {
        if ((Get-Content -LiteralPath $file -Raw | ConvertFrom-Json).Owner -ceq $AccessKey) {
            throw 'Your previous request to create the named bucket succeeded and you already own it.'
        }
        throw 'The requested bucket name is not available. The bucket namespace is shared by all users of the system. Please select a different name and try again.'
    }
    if (-not $Region) { $Region = 'us-east-1' }
    $created = (Get-Date).ToUniversalTime()
    [PSCustomObject]@{ BucketName = $BucketName; Region = $Region; CreationDate = $created.ToString('o'); Owner = $AccessKey; Acl = @{} } |
        ConvertTo-Json | Set-Content -LiteralPath $file
    Get-S3Folder "objects/$BucketName" | Out-Null
    [PSCustomObject]@{ BucketName = $BucketName; CreationDate = $created }
}

function Remove-S3Bucket {
    [CmdletBinding(SupportsShouldProcess = $true, ConfirmImpact = 'High')]
    param([Parameter(Mandatory = $true, Position = 0)][string]$BucketName, [switch]$DeleteBucketContent, [switch]$Force,
        [string]$AccessKey, [string]$SecretKey)
    Get-OwnBucket $BucketName $AccessKey $SecretKey | Out-Null
    $objects = Get-S3Folder "objects/$BucketName"
    if (-not $DeleteBucketContent -and (Get-ChildItem -LiteralPath $objects -Recurse -File)) { throw 'The bucket you tried to delete is not empty' }
    if ($Force -or $PSCmdlet.ShouldProcess($BucketName, 'Remove-S3Bucket')) {
        Remove-Item -LiteralPath $objects -Recurse -Force
        Remove-Item -LiteralPath (Get-BucketFile $BucketName) -Force
    }
}

function Write-S3Object {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$BucketName, [Parameter(Mandatory = $true)][string]$Key,
        [Parameter(Mandatory = $true)][string]$File,
        [ValidateSet('private', 'public-read', 'public-read-write', 'authenticated-read', 'aws-exec-read', 'bucket-owner-read', 'bucket-owner-full-control', 'log-delivery-write')]
        [string]$CannedACLName = 'private',
        [string]$AccessKey, [string]$SecretKey)
    $bucket = Get-OwnBucket $BucketName $AccessKey $SecretKey
    if (-not (Test-Path -LiteralPath $File -PathType Leaf)) { throw "The file indicated by the FilePath property does not exist!" }
    $target = Join-Path (Get-S3Folder "objects/$BucketName") $Key
    New-Item -ItemType Directory -Path (Split-Path $target) -Force | Out-Null
    Copy-Item -LiteralPath $File -Destination $target -Force
    $bucket.Acl | Add-Member -NotePropertyName $Key -NotePropertyValue $CannedACLName -Force
    $bucket | ConvertTo-Json | Set-Content -LiteralPath (Get-BucketFile $BucketName)
}

function Read-S3Object {
    [CmdletBinding()]
    param([Parameter(Mandatory = $true, Position = 0)][string]$BucketName, [Parameter(Mandatory = $true)][string]$Key,
        [Parameter(Mandatory = $true)][string]$File, [string]$AccessKey, [string]$SecretKey)
    Get-OwnBucket $BucketName $AccessKey $SecretKey | Out-Null
    $source = Join-Path (Get-S3Folder "objects/$BucketName") $Key
    if (-not (Test-Path -LiteralPath $source -PathType Leaf)) { throw 'The specified key does not exist.' }
    $folder = Split-Path $File
    if ($folder) { New-Item -ItemType Directory -Path $folder -Force | Out-Null }
    Copy-Item -LiteralPath $source -Destination $File -Force
    Get-Item -LiteralPath $File
}
