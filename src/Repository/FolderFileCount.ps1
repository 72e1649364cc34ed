try {
    $folder = $%id%Folder%id%
    if (-not (Test-Path -LiteralPath $folder -PathType Container)) { throw "The folder $folder does not exist." }
    $filter = $%id%Filter%id%
    if ([string]::IsNullOrEmpty($filter)) { $filter = '*' }
    $files = @(Get-ChildItem -LiteralPath $folder -Filter $filter -File -Recurse:($%id%Recurse%id% -eq 'True') -ErrorAction Stop)
    $%id%FileCount%id% = $files.Count
    $msg = "$folder holds " + $files.Count + " files matching $filter"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not count the files of " + $%id%Folder%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
