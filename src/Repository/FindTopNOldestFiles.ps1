# The Count oldest files (by creation time) in Folder matching Filter (with Recurse, in every
# folder below it too), oldest first, as the engine's FindFilesHelper lists them.
try {
    [System.Reflection.Assembly]::Load($%id%AssemblyName%id%) | Out-Null
    $count = [int][double]$%id%Count%id%
    $helper = New-Object PolicyExecutor.FindFilesHelper
    $order = [PolicyExecutor.FindFilesHelper]::DATEASCENDING
    $files = @($helper.ListTopFilesByCreationDate($%id%Folder%id%, $%id%Filter%id%, $count, $order, $%id%Recurse%id% -eq 'True'))
    $%id%FileList%id% = $files
    $msg = "Found the " + $files.Count + " oldest files in " + $%id%Folder%id%
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $err = $_.Exception
    if ($err.InnerException) { $err = $err.InnerException }
    $msg = "Could not list the files of " + $%id%Folder%id% + ": " + $err.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
