try {
    $path = $%id%Folder%id%
    if (-not (Test-Path -LiteralPath $path -PathType Container)) { throw "The folder $path does not exist." }
    $%id%Date%id% = (Get-Item -LiteralPath $path -Force -ErrorAction Stop).LastWriteTime
    $msg = "Modification date of " + $path + ": " + $%id%Date%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not read the modification date of " + $%id%Folder%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
