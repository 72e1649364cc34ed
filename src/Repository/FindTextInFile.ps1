# Found is 'True' when the file holds SearchFor (plain text, or a regular expression with
# UseRegularExpression), matched without regard to case, and 'False' when it does not.
try {
    $path = $%id%File%id%
    if (-not (Test-Path -LiteralPath $path -PathType Leaf)) { throw "The file $path does not exist." }
    $pattern = $%id%SearchFor%id%
    if ($%id%UseRegularExpression%id% -ne 'True') { $pattern = [regex]::Escape($pattern) }
    $text = [System.IO.File]::ReadAllText($path)
    $found = [regex]::IsMatch($text, $pattern, [System.Text.RegularExpressions.RegexOptions]::IgnoreCase)
    $%id%Found%id% = $found.ToString()
    $msg = "Searched $path for " + $%id%SearchFor%id% + ", found: " + $found
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not search " + $%id%File%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
