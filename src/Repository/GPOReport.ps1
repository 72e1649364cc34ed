# Writes a report of the group policy object GPOName (all of them when empty) of the domain
# Domain, read from its domain controller Server, as Type (Html or Xml; Html when empty) to the
# file Path (GPOReport.html or .xml in it when Path is a folder) (Get-GPOReport), on the computer
# Computer (another computer over PowerShell remoting).
$report = {
    param($path, $domain, $server, $name, $type)
    if (Test-Path -LiteralPath $path -PathType Container) { $path = Join-Path $path ('GPOReport.' + $type.ToLowerInvariant()) }
    $which = if ($name) { @{ Name = $name } } else { @{ All = $true } }
    $settings = @{ ReportType = $type; Path = $path; Domain = $domain; ErrorAction = 'Stop' }
    if ($server) { $settings.Server = $server }
    Get-GPOReport @which @settings
    $path
}
try {
    $computer = $%id%Computer%id%
    $type = [string]$%id%Type%id%
    if (-not $type) { $type = 'Html' }
    $arguments = @($%id%Path%id%, $%id%Domain%id%, $%id%Server%id%, $%id%GPOName%id%, $type)
    if ([string]::IsNullOrEmpty($computer) -or @('.', 'localhost', '127.0.0.1', '::1', [Environment]::MachineName) -contains $computer) {
        $file = & $report @arguments
    } else {
        $file = Invoke-Command -ComputerName $computer -ScriptBlock $report -ArgumentList $arguments -ErrorAction Stop
    }
    $msg = "Wrote the $type report of the group policy objects of " + $%id%Domain%id% + " to $file"
    Log(2, $msg)
    $%id%Result%id% = 0
} catch {
    $msg = "Could not report the group policy objects of " + $%id%Domain%id% + ": " + $_.Exception.Message
    Log(3, $msg)
    $%id%Result%id% = 1
}
