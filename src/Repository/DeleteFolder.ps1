# Deletes the folder; with Recurse also everything in it (without Recurse only an empty folder),
# with Force also hidden and read-only items.
try {
    $folder = $%id%Folder%id%
    if (-not (Test-Path -LiteralPath $folder -PathType Container)) { throw "The folder $folder does not exist." }
    $force = $%id%Force%id% -eq 'True'
    if ($%id%Recurse%id% -eq 'True') {
        Remove-Item -LiteralPath $folder -Recurse -Force:$force -ErrorAction Stop
    } else {
        if (@(Get-ChildItem -LiteralPath $folder -Force).Count -gt 0) { throw "The folder $folder is not empty and Recurse is off." }
        Remove-Item -LiteralPath $folder -Force:$force -ErrorAction Stop
    }
    $msg = "Deleted folder $folder"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not delete folder " + $%id%Folder%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
