# Builds the zip archive FileName from Files through the engine's FileExtractor: a folder (with
# Recurse, also its subfolders), a folder's files matching a wildcard (folder/*.log), or one file.
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $extractor = New-Object PolicyExecutor.FileExtractor
    $zipName = $%id%FileName%id%
    $files = $%id%Files%id%
    $recurse = $%id%Recurse%id% -eq 'True'
    $leaf = [System.IO.Path]::GetFileName($files)
    if (Test-Path -LiteralPath $files -PathType Container) {
        $extractor.CreateZip($zipName, $files, $recurse, '')
    } elseif (Test-Path -LiteralPath $files -PathType Leaf) {
        $extractor.CompressFiles($zipName, $files)
    } elseif ([System.Management.Automation.WildcardPattern]::ContainsWildcardCharacters($leaf) -and
              (Test-Path -LiteralPath ([System.IO.Path]::GetDirectoryName($files)) -PathType Container)) {
        # FastZip's file filter is a regular expression matched against the file name.
        $filter = '^' + [regex]::Escape($leaf).Replace('\*', '.*').Replace('\?', '.') + '$'
        $extractor.CreateZip($zipName, [System.IO.Path]::GetDirectoryName($files), $recurse, $filter)
    } else {
        throw "Nothing to compress: $files does not exist."
    }
    $msg = "Created the zip file $zipName from $files"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not create the zip file " + $%id%FileName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
