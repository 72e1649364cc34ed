# Exports the objects in Data to the CSV file Path (Export-Csv) with Delimiter (a comma when
# empty). NoType leaves out the #TYPE line; without Overwrite an existing file is not replaced.
try {
    $path = $%id%Path%id%
    $data = @($%id%Data%id%)
    $params = @{ LiteralPath = $path; ErrorAction = 'Stop' }
    $delimiter = [string]$%id%Delimiter%id%
    if ($delimiter.Length -gt 0) { $params.Delimiter = $delimiter[0] }
    if ($%id%NoType%id% -eq 'True') { $params.NoTypeInformation = $true } else { $params.IncludeTypeInformation = $true }
    if ($%id%Overwrite%id% -ne 'True') { $params.NoClobber = $true }
    $data | Export-Csv @params
    $msg = "Wrote " + $data.Count + " rows to $path"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not write the CSV file " + $%id%Path%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
