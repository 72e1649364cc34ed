# Moves the file to Destination (a file name, or a folder to move it into); a file already there
# is replaced only with Overwrite.
try {
    $path = $%id%FileName%id%
    $destination = $%id%Destination%id%
    if (-not (Test-Path -LiteralPath $path -PathType Leaf)) { throw "The file $path does not exist." }
    Move-Item -LiteralPath $path -Destination $destination -Force:($%id%Overwrite%id% -eq 'True') -ErrorAction Stop
    $msg = "Moved $path to $destination"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not move " + $%id%FileName%id% + " to " + $%id%Destination%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
