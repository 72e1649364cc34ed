# Deletes the file through the engine's FindFilesHelper; with Recurse, the name's leaf is a
# pattern matched in its folder and every folder below it.
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $helper = New-Object PolicyExecutor.FindFilesHelper
    $path = $%id%FileName%id%
    if ($%id%Recurse%id% -eq 'True') {
        $files = $helper.ListFiles([System.IO.Path]::GetDirectoryName($path), [System.IO.Path]::GetFileName($path), $true)
        if ($files.Count -eq 0) { throw "No file matches $path" }
        foreach ($file in $files) { $helper.DeleteFile($file.FullName) }
    } else {
        $helper.DeleteFile($path)
    }
    $msg = "Deleted $path"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not delete " + $%id%FileName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
