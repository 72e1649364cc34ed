# Exports the SharePoint site SiteURL, or only its item (list) ItemURL when given, to the file Path
# (Export-SPWeb of the SharePoint snap-in), as the administrator AdminName: on Windows in a session
# on this server opened with his credentials, elsewhere (the stand-in) in this one. Hands Result
# and ResultString back in one Hashtable.
try {
    $cred = New-Object System.Management.Automation.PSCredential($%id%AdminName%id%, (ConvertTo-SecureString $%id%Password%id% -AsPlainText -Force))
    $work = {
        param($url, $item, $path)
        if (Get-Command Add-PSSnapin -ErrorAction Ignore) { Add-PSSnapin Microsoft.SharePoint.PowerShell -ErrorAction Ignore }
        $params = @{ Identity = $url; Path = $path; Force = $true; ErrorAction = 'Stop' }
        if ($item) { $params.ItemUrl = $item }
        Export-SPWeb @params
    }
    $arguments = @($%id%SiteURL%id%, $%id%ItemURL%id%, $%id%Path%id%)
    if ($env:OS -eq 'Windows_NT') { Invoke-Command -ComputerName $env:COMPUTERNAME -Credential $cred -ScriptBlock $work -ArgumentList $arguments -ErrorAction Stop }
    else { & $work @arguments }
    $%id%ResultString%id% = "Exported " + $%id%SiteURL%id% + " " + $%id%ItemURL%id% + " to " + $%id%Path%id%
    Log(2, $%id%ResultString%id%)
    $%id%Result%id% = 0
} catch {
    $%id%ResultString%id% = "Could not export the site " + $%id%SiteURL%id% + ": " + $_.Exception.Message
    Log(3, $%id%ResultString%id%)
    $%id%Result%id% = 1
}
@{ Result = $%id%Result%id%; ResultString = $%id%ResultString%id% }
