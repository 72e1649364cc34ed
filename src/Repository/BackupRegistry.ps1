# Backs up the registry hives HKEY_LOCAL_MACHINE and HKEY_CURRENT_USER into the one .reg file
# BackupPath (reg export of each, joined under one header).
try {
    $path = $%id%BackupPath%id%
    $folder = Split-Path -Parent $path
    if ($folder) { New-Item -ItemType Directory -Path $folder -Force -ErrorAction Stop | Out-Null }
    $lines = @('Windows Registry Editor Version 5.00')
    foreach ($hive in 'HKLM', 'HKCU') {
        $temp = [System.IO.Path]::GetTempFileName()
        try {
            $out = reg export $hive $temp /y 2>&1
            if ($LASTEXITCODE -ne 0) { throw ('reg export ' + $hive + ' failed: ' + ($out | Out-String).Trim()) }
            $lines += @(Get-Content -LiteralPath $temp -Encoding Unicode | Select-Object -Skip 1)
        } finally {
            Remove-Item -LiteralPath $temp -Force -ErrorAction SilentlyContinue
        }
    }
    Set-Content -LiteralPath $path -Value $lines -Encoding Unicode -ErrorAction Stop
    $msg = "Backed up the registry to " + $path
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not back up the registry to " + $%id%BackupPath%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
