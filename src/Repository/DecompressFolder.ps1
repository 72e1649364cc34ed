# Expands every zip archive in the folder (with Recurse, also those in its subfolders) into the
# folder that holds it, replacing files of the same name, on this machine or, for another
# computer, through PowerShell remoting.
$job = {
    param($path, $recurse)
    Add-Type -AssemblyName System.IO.Compression, System.IO.Compression.FileSystem
    if (-not (Test-Path -LiteralPath $path -PathType Container)) { throw "The folder $path does not exist." }
    $archives = @(Get-ChildItem -LiteralPath $path -Filter '*.zip' -File -Force -Recurse:$recurse -ErrorAction Stop)
    foreach ($archive in $archives) {
        [System.IO.Compression.ZipFile]::ExtractToDirectory($archive.FullName, $archive.DirectoryName, $true)
    }
    $archives.Count
}
try {
    $computer = $%id%Computer%id%
    $recurse = $%id%Recurse%id% -eq 'True'
    $local = @('', '.', 'localhost', '127.0.0.1', '::1', [Environment]::MachineName, [System.Net.Dns]::GetHostName())
    if ($local -contains $computer) {
        $count = & $job $%id%Folder%id% $recurse
    } else {
        $count = Invoke-Command -ComputerName $computer -ScriptBlock $job -ArgumentList $%id%Folder%id%, $recurse -ErrorAction Stop
    }
    $msg = "Decompressed $count compressed files in " + $%id%Folder%id% + " on $computer"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not decompress the folder " + $%id%Folder%id% + " on " + $%id%Computer%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
