# Deletes the files in FolderPath matching FileNamePattern whose last change is more than
# olderThanLimit days ago; the engine's FindFilesHelper (loaded in this process) lists and
# deletes them.
try {
    $folder = $%id%FolderPath%id%
    $days = [double]::Parse($%id%olderThanLimit%id%, [System.Globalization.CultureInfo]::GetCultureInfo('en-US'))
    $limit = (Get-Date).AddDays(-$days)
    $helper = New-Object PolicyExecutor.FindFilesHelper
    $old = @($helper.ListFiles($folder, $%id%FileNamePattern%id%, $false) | Where-Object { $_.LastWriteTime -lt $limit })
    foreach ($file in $old) { $helper.DeleteFile($file.FullName) }
    $msg = "Deleted " + $old.Count + " files older than $days days from $folder"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $err = $_.Exception
    if ($err.InnerException) { $err = $err.InnerException }
    $msg = "Could not delete the old files of " + $%id%FolderPath%id% + ": " + $err.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
