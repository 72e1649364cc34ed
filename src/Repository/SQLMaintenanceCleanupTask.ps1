# Deletes old SQL Server maintenance files on Computer, as a maintenance plan's Maintenance Cleanup
# Task does: with DeleteSpecificFile the file FileToDelete; otherwise the files in FolderLocation
# with the extension FilesExtension (when empty: bak for DeleteOption BACKUP, txt for REPORT, the
# plan's text reports), and with UseFileAge only those last written more than AgeRange units of
# RangeOption (Hours, Days, Weeks, Months or Years; Weeks when empty) ago. A Computer other than
# this one is reached through its administrative share (\\Computer\C$\...). DeletedFiles: the
# paths of the files deleted.
try {
    $computer = [string]$%id%Computer%id%
    $local = @('', '.', 'localhost', [Environment]::MachineName) -contains $computer
    $toPath = { param($path) if ($local) { $path } else { '\\' + $computer + '\' + $path.Replace(':', '$') } }
    if ($%id%DeleteSpecificFile%id% -eq 'True') {
        $files = @(Get-Item -LiteralPath (& $toPath $%id%FileToDelete%id%) -ErrorAction Stop)
    } else {
        $extension = ([string]$%id%FilesExtension%id%).TrimStart('*', '.')
        if ($extension -eq '') { $extension = if ($%id%DeleteOption%id% -eq 'REPORT') { 'txt' } else { 'bak' } }
        $files = @(Get-ChildItem -LiteralPath (& $toPath $%id%FolderLocation%id%) -File -ErrorAction Stop | Where-Object { $_.Extension -eq ('.' + $extension) })
        if ($%id%UseFileAge%id% -eq 'True') {
            $age = [int]$%id%AgeRange%id%
            $cutoff = switch -Wildcard ([string]$%id%RangeOption%id%) {
                'Hour*' { (Get-Date).AddHours(-$age) }
                'Day*' { (Get-Date).AddDays(-$age) }
                'Month*' { (Get-Date).AddMonths(-$age) }
                'Year*' { (Get-Date).AddYears(-$age) }
                default { (Get-Date).AddDays(-7 * $age) }
            }
            $files = @($files | Where-Object { $_.LastWriteTime -lt $cutoff })
        }
    }
    $files | Remove-Item -Force -ErrorAction Stop
    $%id%DeletedFiles%id% = @($files | ForEach-Object { $_.FullName })
    $msg = "Deleted " + $files.Count + " maintenance files"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not delete the maintenance files: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
