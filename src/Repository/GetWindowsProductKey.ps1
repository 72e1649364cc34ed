# The Windows product key, decoded from the DigitalProductId value of
# HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion (reg query): bytes 52 to 66 hold the key as a
# base-24 number; on Windows 8 and later a flag in byte 66 marks the place of an N in the key.
try {
    $out = @(reg query 'HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion' /v DigitalProductId 2>&1 | ForEach-Object { [string]$_ })
    if ($LASTEXITCODE -ne 0) { throw (($out | Out-String).Trim()) }
    $line = $out | Where-Object { $_ -match '^\s+DigitalProductId\s+REG_BINARY\s+([0-9A-Fa-f]+)\s*$' } | Select-Object -First 1
    if (-not $line) { throw 'DigitalProductId is not a binary value' }
    $null = $line -match '^\s+DigitalProductId\s+REG_BINARY\s+([0-9A-Fa-f]+)\s*$'
    $bytes = [System.Convert]::FromHexString($Matches[1])
    if ($bytes.Length -lt 67) { throw 'DigitalProductId is too short' }
    $digits = [int[]]$bytes[52..66]
    $isWin8 = [int][math]::Floor($digits[14] / 6) -band 1
    $digits[14] = $digits[14] -band 0xF7
    $chars = 'BCDFGHJKMPQRTVWXY2346789'
    $decoded = ''
    $last = 0
    for ($i = 24; $i -ge 0; $i--) {
        $current = 0
        for ($j = 14; $j -ge 0; $j--) {
            $current = $current * 256 + $digits[$j]
            $digits[$j] = [int][math]::Floor($current / 24)
            $current = $current % 24
        }
        $decoded = $chars[$current] + $decoded
        $last = $current
    }
    if ($isWin8 -eq 1) { $decoded = $decoded.Substring(1).Insert($last, 'N') }
    $groups = for ($i = 0; $i -lt 25; $i += 5) { $decoded.Substring($i, 5) }
    $%id%WindowsProductKey%id% = $groups -join '-'
    $msg = "Read the Windows product key"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not read the Windows product key: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
