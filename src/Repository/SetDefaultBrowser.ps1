# Makes DefaultBrowser, a browser registered under HKLM\SOFTWARE\Clients\StartMenuInternet, the
# current user's default web browser: its http and https ProgIds (Capabilities\URLAssociations,
# reg query) become the UserChoice of those links (reg import).
function Get-RegValue([string]$Key, [string]$Name) {
    $out = @(reg query $Key /v $Name 2>&1 | ForEach-Object { [string]$_ })
    if ($LASTEXITCODE -ne 0) { return $null }
    foreach ($line in $out) { if ($line -match ('^\s+' + [regex]::Escape($Name) + '\s+REG_\w+\s+(.*)$')) { return $Matches[1].Trim() } }
}
$file = $null
try {
    $wanted = ([string]$%id%DefaultBrowser%id%).Trim()
    $clients = 'HKLM\SOFTWARE\Clients\StartMenuInternet'
    $browsers = @(foreach ($line in @(reg query $clients 2>&1 | ForEach-Object { [string]$_ })) {
        if ($line -match '^HKEY_[^\\]+\\SOFTWARE\\Clients\\StartMenuInternet\\([^\\]+)$') { $Matches[1] }
    })
    $browser = $browsers | Where-Object { $_ -eq $wanted } | Select-Object -First 1
    if (-not $browser) { throw ("The browser '" + $wanted + "' is not registered on this computer; the browsers are " + ($browsers -join ', ')) }
    $lines = @('Windows Registry Editor Version 5.00')
    foreach ($scheme in 'http', 'https') {
        $progId = Get-RegValue ($clients + '\' + $browser + '\Capabilities\URLAssociations') $scheme
        if (-not $progId) { continue }
        $lines += '', ('[HKEY_CURRENT_USER\Software\Microsoft\Windows\Shell\Associations\UrlAssociations\' + $scheme + '\UserChoice]'), ('"ProgId"="' + $progId + '"')
    }
    if ($lines.Count -eq 1) { throw ('The browser ' + $browser + ' does not say which links it opens') }
    $file = [System.IO.Path]::Combine([System.IO.Path]::GetTempPath(), [guid]::NewGuid().ToString() + '.reg')
    Set-Content -LiteralPath $file -Value $lines -Encoding Unicode
    $out = @(reg import $file 2>&1 | ForEach-Object { [string]$_ })
    if ($LASTEXITCODE -ne 0) { throw ($out -join ' ') }
    $msg = 'The default browser is now ' + $browser
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not set the default browser ' + $%id%DefaultBrowser%id% + ': ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
} finally {
    if ($file) { Remove-Item -LiteralPath $file -ErrorAction SilentlyContinue }
}
