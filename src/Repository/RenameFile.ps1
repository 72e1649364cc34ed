# Gives the file the new name NewName in its own folder.
try {
    $path = $%id%FileName%id%
    if (-not (Test-Path -LiteralPath $path -PathType Leaf)) { throw "The file $path does not exist." }
    Rename-Item -LiteralPath $path -NewName $%id%NewName%id% -ErrorAction Stop
    $msg = "Renamed $path to " + $%id%NewName%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not rename " + $%id%FileName%id% + " to " + $%id%NewName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
