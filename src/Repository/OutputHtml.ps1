# Converts the objects in Data to an HTML page (ConvertTo-Html) titled Title, with Header added to
# its head, Body before the table and Post after it, showing the properties named in Property
# (comma-separated; all of them when empty). HtmlString holds the page's lines.
try {
    $data = @($%id%Data%id%)
    $title = [string]$%id%Title%id%
    $params = @{ Title = $title }
    $properties = @(([string]$%id%Property%id%).Split(',') | ForEach-Object { $_.Trim() } | Where-Object { $_ })
    if ($properties.Count -gt 0) { $params.Property = $properties }
    if (-not [string]::IsNullOrEmpty($%id%Header%id%)) { $params.Head = '<title>' + [System.Net.WebUtility]::HtmlEncode($title) + '</title>' + $%id%Header%id% }
    if (-not [string]::IsNullOrEmpty($%id%Body%id%)) { $params.Body = $%id%Body%id% }
    if (-not [string]::IsNullOrEmpty($%id%Post%id%)) { $params.PostContent = $%id%Post%id% }
    $html = @($data | ConvertTo-Html @params)
    $%id%HtmlString%id% = [object[]]$html
    $msg = "Built an HTML page of " + $data.Count + " rows"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not build the HTML page: " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
