# Compares the two files line by line; each difference is a line with its SideIndicator
# ('<=' only in File1, '=>' only in File2), as Compare-Object reports it.
try {
    $file1 = $%id%File1%id%
    $file2 = $%id%File2%id%
    foreach ($file in @($file1, $file2)) {
        if (-not (Test-Path -LiteralPath $file -PathType Leaf)) { throw "The file $file does not exist." }
    }
    $lines1 = @(Get-Content -LiteralPath $file1 -ErrorAction Stop)
    $lines2 = @(Get-Content -LiteralPath $file2 -ErrorAction Stop)
    $differences = @(Compare-Object -ReferenceObject $lines1 -DifferenceObject $lines2 -CaseSensitive)
    $%id%Differences%id% = $differences
    $msg = "$file1 and $file2 differ in " + $differences.Count + " lines"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not compare " + $%id%File1%id% + " with " + $%id%File2%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
