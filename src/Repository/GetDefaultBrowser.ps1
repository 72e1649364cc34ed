# The current user's default web browser: the ProgId chosen for http links
# (HKCU\...\Shell\Associations\UrlAssociations\http\UserChoice) and the browser registered under
# HKLM\SOFTWARE\Clients\StartMenuInternet that handles it (its Capabilities\URLAssociations),
# read with reg query. DefaultBrowser holds Account (the user) and Browser.
class DefaultBrowserItem {
    [string]$Account; [string]$Browser
    [string] ToString() { return $this.Browser }
}
function Get-RegValue([string]$Key, [string]$Name) {
    $out = @(reg query $Key /v $Name 2>&1 | ForEach-Object { [string]$_ })
    if ($LASTEXITCODE -ne 0) { return $null }
    foreach ($line in $out) { if ($line -match ('^\s+' + [regex]::Escape($Name) + '\s+REG_\w+\s+(.*)$')) { return $Matches[1].Trim() } }
}
try {
    $progId = Get-RegValue 'HKCU\Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice' 'ProgId'
    if (-not $progId) { throw 'No default browser is chosen for this user' }
    $clients = 'HKLM\SOFTWARE\Clients\StartMenuInternet'
    $browser = $progId
    foreach ($line in @(reg query $clients 2>&1 | ForEach-Object { [string]$_ })) {
        if ($line -notmatch '^HKEY_[^\\]+\\SOFTWARE\\Clients\\StartMenuInternet\\([^\\]+)$') { continue }
        if ((Get-RegValue ($clients + '\' + $Matches[1] + '\Capabilities\URLAssociations') 'http') -eq $progId) { $browser = $Matches[1]; break }
    }
    $%id%DefaultBrowser%id% = [DefaultBrowserItem]@{ Account = [Environment]::UserDomainName + '\' + [Environment]::UserName; Browser = $browser }
    $msg = 'The default browser is ' + $browser
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = 'Could not read the default browser: ' + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
