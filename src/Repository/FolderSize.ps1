# SizeInfo is the size in bytes of the files in Folder (with Recurse, of every folder below it
# too), FileCount their number; Hidden counts hidden files too.
try {
    $folder = $%id%Folder%id%
    if (-not (Test-Path -LiteralPath $folder -PathType Container)) { throw "The folder $folder does not exist." }
    $files = @(Get-ChildItem -LiteralPath $folder -File -Recurse:($%id%Recurse%id% -eq 'True') -Force:($%id%Hidden%id% -eq 'True') -ErrorAction Stop)
    $size = ($files | Measure-Object -Property Length -Sum).Sum
    if ($null -eq $size) { $size = 0 }
    $%id%SizeInfo%id% = $size
    $%id%FileCount%id% = $files.Count
    $msg = "$folder holds " + $files.Count + " files of $size bytes"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not measure the folder " + $%id%Folder%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
