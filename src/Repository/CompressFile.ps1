# Compresses the file into the zip archive <File>.zip beside it (the file itself is kept), on this
# machine or, for another computer, through PowerShell remoting.
$job = {
    param($path)
    Add-Type -AssemblyName System.IO.Compression, System.IO.Compression.FileSystem
    if (-not (Test-Path -LiteralPath $path -PathType Leaf)) { throw "The file $path does not exist." }
    $file = Get-Item -LiteralPath $path
    $archive = $file.FullName + '.zip'
    if (Test-Path -LiteralPath $archive) { Remove-Item -LiteralPath $archive -Force }
    $zip = [System.IO.Compression.ZipFile]::Open($archive, [System.IO.Compression.ZipArchiveMode]::Create)
    try {
        [System.IO.Compression.ZipFileExtensions]::CreateEntryFromFile($zip, $file.FullName, $file.Name) | Out-Null
    } finally {
        $zip.Dispose()
    }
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
    $msg = "Compressed " + $%id%File%id% + " into $archive on $computer"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not compress " + $%id%File%id% + " on " + $%id%Computer%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
