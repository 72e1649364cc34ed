try {
    $path = $%id%FileName%id%
    if (-not (Test-Path -LiteralPath $path -PathType Leaf)) { throw "The file $path does not exist." }
    $%id%Date%id% = (Get-Item -LiteralPath $path -Force -ErrorAction Stop).CreationTime
    $msg = "Creation date of " + $path + ": " + $%id%Date%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not read the creation date of " + $%id%FileName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
