try {
    $path = $%id%FileName%id%
    if (-not (Test-Path -LiteralPath $path -PathType Leaf)) { throw "The file $path does not exist." }
    $%id%Hash%id% = (Get-FileHash -LiteralPath $path -Algorithm SHA512 -ErrorAction Stop).Hash
    $msg = "SHA512 of $path is " + $%id%Hash%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not hash " + $%id%FileName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
