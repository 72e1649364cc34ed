# Expands the zip archive File (or <File>.zip, as Compress File makes it) into the folder that
# holds it, replacing files of the same name, on this machine or, for another computer, through
# PowerShell remoting.
$job = {
    param($path)
    Add-Type -AssemblyName System.IO.Compression, System.IO.Compression.FileSystem
    $archive = $path
    if (-not $archive.EndsWith('.zip', [StringComparison]::OrdinalIgnoreCase)) { $archive = $archive + '.zip' }
    if (-not (Test-Path -LiteralPath $archive -PathType Leaf)) { throw "The compressed file $archive does not exist." }
    $archive = (Get-Item -LiteralPath $archive).FullName
    $folder = [System.IO.Path]::GetDirectoryName($archive)
    [System.IO.Compression.ZipFile]::ExtractToDirectory($archive, $folder, $true)
    $archive
}
try {
    $computer = $%id%Computer%id%
    $local = @('', '.', 'localhost', '127.0.0.1', '::1', [Environment]::MachineName, [System.Net.Dns]::GetHostName())
    if ($local -contains $computer) {
        $archive = & $job $%id%File%id%
    } else {
        $archive = Invoke-Command -ComputerName $computer -ScriptBlock $job -ArgumentList $%id%File%id% -ErrorAction Stop
    }
    $msg = "Decompressed $archive on $computer"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not decompress " + $%id%File%id% + " on " + $%id%Computer%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
