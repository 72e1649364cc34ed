# Builds an HTML table (ConvertTo-Html -Fragment) of the objects in Data with the properties named
# in Property (comma-separated; all of them when empty). TableHtml holds its lines, TableHtmlString
# the whole table.
try {
    $data = @($%id%Data%id%)
    $properties = @(([string]$%id%Property%id%).Split(',') | ForEach-Object { $_.Trim() } | Where-Object { $_ })
    if ($properties.Count -gt 0) { $html = @($data | ConvertTo-Html -Fragment -Property $properties) }
    else { $html = @($data | ConvertTo-Html -Fragment) }
    $%id%TableHtml%id% = [object[]]$html
    $%id%TableHtmlString%id% = $html -join [System.Environment]::NewLine
    $msg = "Built an HTML table of " + $data.Count + " rows"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not build the HTML table: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
