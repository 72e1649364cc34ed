# Lists the files (through the engine's FindFilesHelper) and the folders in Folder whose names
# match Filter, with Recurse every folder below it too; each is a FileListInfo (Directory, Name).
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $folder = $%id%Folder%id%
    $filter = $%id%Filter%id%
    $recurse = $%id%Recurse%id% -eq 'True'
    $helper = New-Object PolicyExecutor.FindFilesHelper
    $paths = @($helper.ListFiles($folder, $filter, $recurse) | ForEach-Object { $_.FullName })
    $option = [System.IO.SearchOption]::TopDirectoryOnly
    if ($recurse) { $option = [System.IO.SearchOption]::AllDirectories }
    $paths += @([System.IO.Directory]::GetDirectories($folder, $filter, $option))
    $found = @($paths | Sort-Object | ForEach-Object {
        $info = New-Object PolicyExecutor.FileListInfo
        $info.Directory = [System.IO.Path]::GetDirectoryName($_)
        $info.Name = [System.IO.Path]::GetFileName($_)
        $info
    })
    $%id%Files%id% = $found
    $msg = "$folder holds " + $found.Count + " entries matching $filter"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $err = $_.Exception
    if ($err.InnerException) { $err = $err.InnerException }
    $msg = "Could not search " + $%id%Folder%id% + ": " + $err.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
