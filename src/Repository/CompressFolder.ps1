# Compresses the folder's files (with Recurse, also those of its subfolders) into the zip archive
# <Folder>.zip beside the folder, entries named relative to it, on this machine or, for another
# computer, through PowerShell remoting.
$job = {
    param($path, $recurse)
    Add-Type -AssemblyName System.IO.Compression, System.IO.Compression.FileSystem
    if (-not (Test-Path -LiteralPath $path -PathType Container)) { throw "The folder $path does not exist." }
    $folder = (Get-Item -LiteralPath $path).FullName.TrimEnd([char[]]'\/')
    $archive = $folder + '.zip'
    if (Test-Path -LiteralPath $archive) { Remove-Item -LiteralPath $archive -Force }
    $files = @(Get-ChildItem -LiteralPath $folder -File -Force -Recurse:$recurse -ErrorAction Stop)
    $zip = [System.IO.Compression.ZipFile]::Open($archive, [System.IO.Compression.ZipArchiveMode]::Create)
    try {
        foreach ($file in $files) {
            $entry = $file.FullName.Substring($folder.Length + 1).Replace('\', '/')
            [System.IO.Compression.ZipFileExtensions]::CreateEntryFromFile($zip, $file.FullName, $entry) | Out-Null
        }
    } finally {
        $zip.Dispose()
    }
    '{0} ({1} files)' -f $archive, $files.Count
}
try {
    $computer = $%id%Computer%id%
    $recurse = $%id%Recurse%id% -eq 'True'
    $local = @('', '.', 'localhost', '127.0.0.1', '::1', [Environment]::MachineName, [System.Net.Dns]::GetHostName())
    if ($local -contains $computer) {
        $archive = & $job $%id%Folder%id% $recurse
    } else {
        $archive = Invoke-Command -ComputerName $computer -ScriptBlock $job -ArgumentList $%id%Folder%id%, $recurse -ErrorAction Stop
    }
    $msg = "Compressed " + $%id%Folder%id% + " into $archive on $computer"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not compress the folder " + $%id%Folder%id% + " on " + $%id%Computer%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
