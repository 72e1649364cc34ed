# Copies the folder with everything in it: into Destination when that folder exists, otherwise
# as Destination.
try {
    $folder = $%id%FolderName%id%
    $destination = $%id%Destination%id%
    if (-not (Test-Path -LiteralPath $folder -PathType Container)) { throw "The folder $folder does not exist." }
    Copy-Item -LiteralPath $folder -Destination $destination -Recurse -Force -ErrorAction Stop
    $msg = "Copied $folder to $destination"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not copy " + $%id%FolderName%id% + " to " + $%id%Destination%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
