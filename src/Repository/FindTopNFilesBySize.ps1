# The Count largest files in Folder matching Filter (with Recurse, in every folder below it too),
# largest first, as the engine's FindFilesHelper lists them.
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $count = [int][double]$%id%Count%id%
    $helper = New-Object PolicyExecutor.FindFilesHelper
    $files = @($helper.ListTopFilesBySize($%id%Folder%id%, $%id%Filter%id%, $count, $%id%Recurse%id% -eq 'True'))
    $%id%FileList%id% = $files
    $msg = "Found the " + $files.Count + " largest files in " + $%id%Folder%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $err = $_.Exception
    if ($err.InnerException) { $err = $err.InnerException }
    $msg = "Could not list the files of " + $%id%Folder%id% + ": " + $err.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
