# Extracts the zip archive FileName into Destination through the engine's FileExtractor (which
# refuses to replace files already there), then lists what it extracted as FileListInfo items.
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $zipName = $%id%FileName%id%
    $destination = $%id%Destination%id%
    if (-not (Test-Path -LiteralPath $zipName -PathType Leaf)) { throw "The compressed file $zipName does not exist." }
    $extractor = New-Object PolicyExecutor.FileExtractor
    $extractor.ExtractFiles($zipName, $destination)
    $zip = [System.IO.Compression.ZipFile]::OpenRead($zipName)
    try {
        $extracted = foreach ($entry in $zip.Entries) {
            if ($entry.Name -ne '') {
                $info = New-Object PolicyExecutor.FileListInfo
                $info.Directory = [System.IO.Path]::GetDirectoryName([System.IO.Path]::Combine($destination, $entry.FullName))
                $info.Name = $entry.Name
                $info
            }
        }
    } finally {
        $zip.Dispose()
    }
    $names = @($extracted | ForEach-Object { [System.IO.Path]::Combine($_.Directory, $_.Name) }) -join ', '
    $msg = "Extracted $zipName to $destination" + ": " + $names
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not extract " + $%id%FileName%id% + " to " + $%id%Destination%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
