# Writes the objects in Data to the text file FileName as PowerShell shows them (Out-File), Width
# characters wide when given; Append adds to the file, Invoke opens it afterwards.
try {
    $file = $%id%FileName%id%
    $data = @($%id%Data%id%)
    $params = @{ LiteralPath = $file; ErrorAction = 'Stop' }
    $width = [int][double]$%id%Width%id%
    if ($width -gt 0) { $params.Width = $width }
    if ($%id%Append%id% -eq 'True') { $params.Append = $true }
    $data | Out-File @params
    if ($%id%Invoke%id% -eq 'True') { Invoke-Item -LiteralPath $file }
    $msg = "Wrote " + $data.Count + " items to $file"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not write the file " + $%id%FileName%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
