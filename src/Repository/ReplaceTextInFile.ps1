# Replaces every occurrence of SearchFor (plain text, or a regular expression with
# UseRegularExpression, whose groups ReplaceWith may name as $1), matched without regard to case,
# with ReplaceWith; Found is 'True' when there was one to replace, else 'False'.
try {
    $path = $%id%File%id%
    if (-not (Test-Path -LiteralPath $path -PathType Leaf)) { throw "The file $path does not exist." }
    $pattern = $%id%SearchFor%id%
    $replacement = $%id%ReplaceWith%id%
    if ($null -eq $replacement) { $replacement = '' }
    if ($%id%UseRegularExpression%id% -ne 'True') {
        $pattern = [regex]::Escape($pattern)
        $replacement = $replacement.Replace('$', '$$')
    }
    $regex = New-Object System.Text.RegularExpressions.Regex($pattern, [System.Text.RegularExpressions.RegexOptions]::IgnoreCase)
    # The file is written back in its own encoding, with a byte order mark only if it had one.
    $bytes = [System.IO.File]::ReadAllBytes($path)
    $reader = [System.IO.StreamReader]::new([System.IO.MemoryStream]::new($bytes), $true)
    try { $text = $reader.ReadToEnd(); $encoding = $reader.CurrentEncoding } finally { $reader.Close() }
    if ($encoding.WebName -eq 'utf-8') {
        $bom = $bytes.Length -ge 3 -and $bytes[0] -eq 0xEF -and $bytes[1] -eq 0xBB -and $bytes[2] -eq 0xBF
        $encoding = [System.Text.UTF8Encoding]::new($bom)
    }
    $found = $regex.IsMatch($text)
    if ($found) { [System.IO.File]::WriteAllText($path, $regex.Replace($text, $replacement), $encoding) }
    $%id%Found%id% = $found.ToString()
    $msg = "Replaced " + $%id%SearchFor%id% + " in $path, found: " + $found
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not replace text in " + $%id%File%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
