# Gives the folder the new name NewName in its parent folder.
try {
    $path = $%id%Folder%id%
    if (-not (Test-Path -LiteralPath $path -PathType Container)) { throw "The folder $path does not exist." }
    Rename-Item -LiteralPath $path -NewName $%id%NewName%id% -ErrorAction Stop
    $msg = "Renamed $path to " + $%id%NewName%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not rename " + $%id%Folder%id% + " to " + $%id%NewName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
