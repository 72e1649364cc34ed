# Moves the folder with everything in it to NewLocation: into that folder when it exists,
# otherwise as NewLocation.
try {
    $folder = $%id%Folder%id%
    $destination = $%id%NewLocation%id%
    if (-not (Test-Path -LiteralPath $folder -PathType Container)) { throw "The folder $folder does not exist." }
    Move-Item -LiteralPath $folder -Destination $destination -ErrorAction Stop
    $msg = "Moved $folder to $destination"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not move " + $%id%Folder%id% + " to " + $%id%NewLocation%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
